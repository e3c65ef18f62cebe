/*
 * Launcher activity that prepares app state and then hands off to the first real screen. OnCreate
 * resolves the logger and settings from the dependency container and marks emulators by
 * manufacturer name. It then sets the first-launch and notification flags and awaits the token
 * update and the library refresh before redirecting. prepareCorrectActivity picks the target in a
 * fixed order: license agreement, then library search, then the dashboard. NoHistory keeps the
 * splash screen off the back stack.
 */
using System;
using System.Net;
using System.Net.Security;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using MyLibrary.Helpers;
using MyLibrary.Managers;
using MyLibrary.ViewModels;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Services;

namespace MyLibrary.Activities
{
    [Activity(Label = "MyLibrary!", MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true, Icon = "@drawable/icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class SplashScreen : AppCompatActivity, IAnalyticsScreen
    {
        private AppSettingsManager _settings;
        private ILoggerDispatch _loggerDispatchService;

        public string GetAnalyticsScreenName()
        {
            // Returns the title set in OnCreate, "Splash".
            return Title;
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = "Splash";
            base.OnCreate(savedInstanceState);
            _loggerDispatchService = DependencyContainer.Container.Resolve<ILoggerDispatch>();
            // Stores this activity as the shared context on BaseActivity before any of the
            // following steps run.
            BaseActivity.AppContext = this;
            _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();
            if (Android.OS.Build.Manufacturer.Equals("VS Emulator", StringComparison.OrdinalIgnoreCase) ||
                Android.OS.Build.Manufacturer.Equals("GENYMOTION", StringComparison.OrdinalIgnoreCase) ||
                Android.OS.Build.Manufacturer.Equals("Unknown", StringComparison.OrdinalIgnoreCase) || 
                Android.OS.Build.Manufacturer.Equals("Xamarin", StringComparison.OrdinalIgnoreCase))
            {
                _settings.IsEmulator = true;

            }
            // FirstLaunch stays true unless the redirect reaches the dashboard.
            _settings.FirstLaunch = true;
            DependencyContainer.Container.Resolve<MyAccountViewModel>().ShowNotificationAlert = true;
            await DependencyContainer.Container.Resolve<LibrarySearchViewModel>().UpdateTokens(false);
            await DependencyContainer.Container.Resolve<ILibraryStorageHelper>().RefreshLibrary();
            RedirectToCorrectActivity();
        }

        private void RedirectToCorrectActivity()
        {
            // Posts the activity start to the UI thread, whatever thread the preceding awaits
            // resumed on.
            RunOnUiThread(() => { StartActivity(prepareCorrectActivity()); });
        }

        private Type prepareCorrectActivity()
        {
            // The license check comes first, so an unaccepted license wins even when a library is
            // already chosen.
            if (!_settings.IsLicenseAccepted) return typeof(LicenseAgreementActivity);
            if (IsLibraryNotSelected()) return typeof(LibrarySearchActivity);
            _settings.FirstLaunch = false;
            return typeof(LibraryDashboardActivity); // Main activity
        }

        private bool IsLibraryNotSelected()
        {
            // A library id of 0 is treated as no library selected, which sends the user to library
            // search.
            return _settings.CurrentLibraryId == 0;
        }
    }
}
