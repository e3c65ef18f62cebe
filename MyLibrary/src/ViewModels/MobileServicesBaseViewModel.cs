using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Java.Net;
using Javax.Net.Ssl;
using Autofac;
using MyLibrary.Activities;
using MyLibrary.Managers;
using Plugin.Connectivity;
using MyLibrary.Helpers;
using Plugin.CurrentActivity;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Services;
using Android.Graphics;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Innovative.MyLibrary.Domain.Model.Services;
using Acr.UserDialogs;

namespace MyLibrary.ViewModels
{
    /// <summary>
    /// Base for the view models: resolves services from the container, catches nothing itself, and
    /// routes errors and expired sessions to the UI.
    /// </summary>
    public class MobileServicesBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// The library service that is used for getting the list of available libraries and the library details
        /// </summary>
        public ILibraryService LibraryService
        {
            // Resolved from the container on every access rather than held in a field.
            get { return DependencyContainer.Container.Resolve<ILibraryService>(); }
        }
        /// <summary>
        /// Allows for retrieval of an access token
        /// </summary>
        public IAuthService AuthService
        {
            get { return DependencyContainer.Container.Resolve<IAuthService>(); }
        }
        /// <summary>
        /// Gets the bibliographic data for the title whose id is passed
        /// </summary>
        public IBibliographicService BibliographicService
        {
            get { return DependencyContainer.Container.Resolve<IBibliographicService>(); }
        }
        /// <summary>
        /// Used to get the list of material types and to get the keyword search results
        /// </summary>
        public IKeywordSearchService KeywordSearchService
        {
            get { return DependencyContainer.Container.Resolve<IKeywordSearchService>(); }
        }
        /// <summary>
        /// Used to get the details of the logged in patron profile- sign in, etc
        /// </summary>
        public IAccountService AccountService
        {
            get { return DependencyContainer.Container.Resolve<IAccountService>(); }
        }
        /// <summary>
        /// Gets the details of a material's availability and handles all requests that involve a title-
        /// placing a hold, renewing checkouts, etc
        /// </summary>
        public ITitleService TitleService
        {
            get { return DependencyContainer.Container.Resolve<ITitleService>(); }
        }
        /// <summary>
        /// hooks up the logger and utils to the UI for error reporting
        /// </summary>
        public ILoggerDispatch LoggerDispatchService
        {
            get { return DependencyContainer.Container.Resolve<ILoggerDispatch>(); }
        }
        /// <summary>
        /// The application settings and other properties accessible throughout the app using the application context
        /// </summary>
        protected readonly AppSettingsManager _settings;

        /// <summary>
        /// initializes the settings instance in the constructor
        /// </summary>
        public MobileServicesBaseViewModel()
        {
            _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();
        }

        /// <summary>
        /// Logs to the logger dispatch and shows a toast on the UI thread; when message is null,
        /// the generic error text is used.
        /// </summary>
        protected virtual void LogExceptionAndShowMessage(Exception ex, string message = null, Dictionary<string, string> extraData = null,
            [CallerMemberName] string callerName = "")
        {
            LastException = ex;
            // callerName is filled by the compiler with the calling member's name unless a caller
            // passes one explicitly.
            LoggerDispatchService.SetCallerMethodNameToExtraData(extraData, callerName);
            LoggerDispatchService.SendException(ex, extraData: extraData);
            message ??= GetResourceString(Resource.String.error_generic);
            CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => MsgHelper.ShowToast(message)
            );
        }
        protected virtual void LogException(Exception ex, Dictionary<string, string> extraData = null,
            [CallerMemberName] string callerName = "")
        {
            LastException = ex;
            LoggerDispatchService.SetCallerMethodNameToExtraData(extraData, callerName);
            LoggerDispatchService.SendException(ex, extraData: extraData);
        }

        protected virtual void ShowSuccessMessage(string message)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => MsgHelper.ShowSuccessMessage(message)
            );
        }

        protected virtual void ShowErrorMessage(string message)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => MsgHelper.ShowErrorMessage(message)
            );
        }

        protected virtual void ShowAlertMessage(string title, string message, string okText = null)
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => MsgHelper.ShowAlertMessage(message, okText, title)
            );
        }

        public virtual bool IsConnectedToInternet()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        protected virtual string GetResourceString(int resourceId)
        {
            return Application.Context.GetString(resourceId);
        }
        protected virtual string GetLoadingString()
        {
            return Application.Context.GetString(Resource.String.loading_message);
        }

        /// <summary>
        /// May be called from a background thread after an await, so the dialog is built on the UI
        /// thread.
        /// </summary>
        protected void ShowErrorAndRedirectToLoginScreen()
        {
            CrossCurrentActivity.Current.Activity.RunOnUiThread(_ShowErrorAndRedirectToLoginScreen);  
        }

        private void _ShowErrorAndRedirectToLoginScreen()
        {
            
            // No dialog is shown over an activity that is already finishing.
            if (CrossCurrentActivity.Current.Activity.IsFinishing)
            {
                return;
            }
            MsgHelper.HideLoading();

            AlertDialog.Builder alert = new AlertDialog.Builder(CrossCurrentActivity.Current.Activity);
            alert.SetTitle(GetResourceString(Resource.String.dialog_message_title));
            alert.SetMessage(GetResourceString(Resource.String.error_token_expired));
            // Not cancelable, so the only way out is OK, which always leads to sign-in.
            alert.SetCancelable(false);
            alert.SetPositiveButton(GetResourceString(Resource.String.dialog_ok), RedirectToLogin);

            //asynchronous part
            CrossCurrentActivity.Current.Activity.RunOnUiThread(()
                => alert.Show()
            );
            
        }
        /// <summary>
        /// async void because it is a dialog click handler; an exception thrown in Logout is not
        /// returned to any caller.
        /// </summary>
        private async void RedirectToLogin(object sender, DialogClickEventArgs e)
        {
            // Resetting this flag lets the account messages be shown again after the next sign-in.
            DependencyContainer.Container.Resolve<MyAccountViewModel>().AlreadyShownMyAccountMessages = false;
            // Logout finishes before the sign-in screen starts, so the new screen does not see the
            // old tokens or profile.
            await Logout();
            Intent i = new Intent(CrossCurrentActivity.Current.Activity, typeof(LibrarySignInActivity));
            // The sign-in screen reopens on the current library, with going back disabled and
            // marked as a token expiry.
            i.PutExtra("SelectedLibraryId", _settings.CurrentLibraryId);
            i.PutExtra("SelectedLibraryName", _settings.CurrentLibraryName);
            i.PutExtra("ShowSkipButton", true);
            i.PutExtra("CanGoBack", false);
            i.PutExtra("TokenExpired", true);
            CrossCurrentActivity.Current.Activity.StartActivity(i);
        }

        /// <summary>
        /// Logs the patron out, clearing the patron tokens, the library profile and the local holds and checkouts
        /// </summary>
        public async Task Logout()
        {
            await AuthService.Logout();
            await AccountService.DeleteLibraryProfileFromMemory();
            // Forces new tokens after the patron tokens were cleared by the logout.
            await AuthService.UpdateTokens(forceUpdate: true);
            await TitleService.RemoveLocalHoldsAndCheckouts();
            await AccountService.RemoveEphemeralHolds();
        }

        /// <summary>
        /// Hides the loading indicator first, then shows each error in order, as an alert when
        /// marked so and otherwise as an error message.
        /// </summary>
        protected void HandleListOfErrors(List<ServiceErrorModel> list)
        {
            MsgHelper.HideLoading();
            foreach (var error in list)
            {
                if (error.IsAlert)
                {
                    ShowAlertMessage(error.Title, error.Message);
                }
                else
                {
                    ShowErrorMessage(error.Message);
                }
            }
        }

        protected virtual void HandleUnknownHostException()
        {
            MsgHelper.HideLoading();
            ShowErrorMessage(GetResourceString(Resource.String.internet_connection_message));
        }

        protected virtual void HandleConnectException()
        {
            MsgHelper.HideLoading();
            ShowErrorMessage(GetResourceString(Resource.String.connection_timeout));
        }
    }
}
