/*
 * Builds the app's Autofac container in one pass and stores it in DependencyContainer.Container.
 * It registers a settings object, services, HTTP repositories, local storage, platform helpers,
 * parsers, view models and an AutoMapper mapper, each under the interface or concrete type callers
 * ask for. Registrations marked SingleInstance share one object for the container's lifetime. The
 * others get a new object on each resolve, which is Autofac's default. Register reads no state, so
 * calling it again builds a new container and replaces the stored one.
 */
using Android.App;
using Autofac;
using AutoMapper;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Http;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Innovative.MyLibrary.Infrastructure.Http.Clients;
using Innovative.MyLibrary.Infrastructure.Http.Interfaces;
using Innovative.MyLibrary.Infrastructure.LocalStorage;
using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Services.Mapper;
using Innovative.MyLibrary.Validators;
using MyLibrary.Helpers;
using MyLibrary.Infrastructure;
using MyLibrary.Managers;
using MyLibrary.Parsers;
using Innovative.MyLibrary.Infrastructure.Http.Repositories;

namespace MyLibrary
{
    public static class DependencyRegistration
    {
        public static void Register()
        {
            var builder = new ContainerBuilder();

            // One AppSettingsManager is created here and registered twice, under ISettings and
            // under its own type, so both lookups return this same object.
            var settingsManager = new AppSettingsManager();
            builder.RegisterInstance(settingsManager).As<Innovative.MyLibrary.Domain.Interfaces.ISettings>().SingleInstance();
            builder.RegisterInstance(settingsManager).SingleInstance();

            //Services

            builder.RegisterType<LibraryService>().As<ILibraryService>().SingleInstance();
            // Without SingleInstance, each resolve constructs a new service, so any state these
            // objects hold is not shared between consumers.
            builder.RegisterType<BibliographicService>().As<IBibliographicService>();
            builder.RegisterType<AccountService>().As<IAccountService>();
            // AuthService is a singleton, and so is AuthHttpRepository below, so whatever they
            // hold is seen by every consumer.
            builder.RegisterType<AuthService>().As<IAuthService>().SingleInstance();
            builder.RegisterType<TitleService>().As<ITitleService>();
            builder.RegisterType<LocalizationService>().As<ILocalization>();
            builder.RegisterType<KeywordSearchService>().As<IKeywordSearchService>();

            //repositories
            builder.RegisterType<LibraryHttpRepository>().As<ILibraryRepository>();
            builder.RegisterType<BibliographicHttpRepository>().As<IBibliographicRepository>();
            builder.RegisterType<AccountHttpRepository>().As<IAccountRepository>();
            builder.RegisterType<AuthHttpRepository>().As<IAuthRepository>().SingleInstance();
            builder.RegisterType<TitleHttpRepository>().As<ITitleRepository>();
            builder.RegisterType<KeywordSearchRepository>().As<IKeywordSearchRepository>();

            //storage
            builder.RegisterType<AccountStorage>().As<IAccountStorage>().SingleInstance();
            builder.RegisterType<LibraryStorage>().As<ILibraryStorage>().SingleInstance();
            builder.RegisterType<AuthStorage>().As<IAuthStorage>().SingleInstance();

            builder.RegisterType<AndroidLoggerDispatch>().As<ILoggerDispatch>().SingleInstance();

            builder.RegisterType<MyLibraryHttpClient>()
                   .As<IHttpClient>()
                   .SingleInstance();

            builder.RegisterType<MyLibraryMessageRetriever>().As<IMessageRetriever>();
            builder.RegisterType<BibCopyStatusParser>().As<ICopyStatusParser>().SingleInstance();
            builder.RegisterType<AndroidConnectivity>().As<IConnectivity>();
            builder.RegisterType<BibAvailabilityParser>().As<IBibAvailabilityParser>();

            // These view models are singletons, so every resolve returns the same instance and its
            // state lasts for the container's lifetime.
            builder.RegisterType<MyLibrary.ViewModels.MyAccountViewModel>().SingleInstance();
            builder.RegisterType<MyLibrary.ViewModels.LibrarySearchViewModel>().SingleInstance();
            builder.RegisterType<MyLibrary.ViewModels.LibraryDetailsViewModel>().SingleInstance();
            builder.RegisterType<MyLibrary.ViewModels.BookViewModel>().SingleInstance();
            builder.RegisterType<MyLibrary.ViewModels.LibraryContactViewModel>().SingleInstance();

            builder.RegisterType<MyLibrary.Managers.SnackBarQueueManager>().SingleInstance();

            builder.RegisterType<BibActionsHelper>().As<IBibActionsHelper>().SingleInstance();
            builder.RegisterType<LibraryStorageHelper>().As<ILibraryStorageHelper>().SingleInstance();
            builder.RegisterType<BookjaketsHelper>().As<IBookjaketsHelper>().SingleInstance();

            builder.RegisterType<MyLibrary.Infrastructure.Analytics.FirebaseAnalyticsServer>().As<IAnalyticsServer>().SingleInstance();

            // This lambda has no SingleInstance, so each IMapper resolve builds a new
            // MapperConfiguration from MapperConfig.RegisterMaps and creates a mapper from it.
            builder.Register(context =>
            {
                return new MapperConfiguration(MapperConfig.RegisterMaps).CreateMapper();
            }).As<IMapper>();

            // Code that resolves from DependencyContainer.Container sees these registrations only
            // after this assignment runs.
            DependencyContainer.Container = builder.Build();
        }
    }
}
