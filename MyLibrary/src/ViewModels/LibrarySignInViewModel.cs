/*
 * Signs a patron in to a chosen library and loads the sign-in options the current site offers.
 * SignIn gets a patron access token, then loads the account profile through the container's
 * MyAccountViewModel and returns true only when that profile is present. FetchAuthMethods turns
 * the server's method list into the NativeMethod and LdapMethod properties that the sign-in screen
 * reads. Every network call uses the same catch ladder, which sends each exception type to a
 * base-class handler and returns false, so callers only need to check the boolean.
 */
using Android.App;
using Android.Content;
using Java.Net;
using Javax.Net.Ssl;
using Autofac;
using MyLibrary.Helpers;
using Plugin.CurrentActivity;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using MyLibrary.Activities;

namespace MyLibrary.ViewModels
{
    public class LibrarySignInViewModel : MobileServicesBaseViewModel
    {
        /// <summary>
        /// Hooks the Username and Password fields of the login screen up to the service to gain access to the settings page
        /// </summary>
        /// <param name="userName">the username to login with</param>
        /// <param name="password">the barcode or pin to login with</param>
        /// <param name="libraryId">the library id to sign in to</param>
        /// <param name="ldap">indicates whether to perform a Ldap login</param>
        /// <returns>TRUE if it is successful in getting an access token</returns>
        public async Task<bool> SignIn(string userName, string password, int libraryId, bool ldap)
        {
            try
            {

                // A service-level error is shown to the patron through HandleListOfErrors, and
                // sign-in stops before any settings or profile state is changed.
                var response = await AuthService.GetAccessTokenForPatron(userName, password, libraryId, ldap);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
                // FirstLaunch is cleared only after a token has been obtained, so a failed attempt
                // leaves the first-launch state as it was.
                _settings.FirstLaunch = false;

                LoggerDispatchService.UpdateUserData();

                var accountViewModel = DependencyContainer.Container.Resolve<MyAccountViewModel>();

                // A valid token alone is not enough: if the profile cannot be loaded, SignIn
                // returns false, and no message is shown from this method.
                await accountViewModel.FetchAccountProfile(loadingPage: true);

                if (accountViewModel.Profile == null)
                {
                    return false;
                }
                // The question is awaited, so SignIn does not return true until the alert call has
                // completed.
                if (accountViewModel.Profile.Secured)
                {
                    await MsgHelper.ShowAlertMessageAsync(GetResourceString(Resource.String.password_pin_question),
                        GetResourceString(Resource.String.dialog_yes));
                }
                return true;
            }
            catch (RequiresLoginException)
            {
                // A login-required exception resets the session through the base class and sends
                // the patron back to the sign-in screen.
                ShowErrorAndRedirectToLoginScreen();
                return false;
            }
            catch (UnknownHostException uhe)
            {
                HandleUnknownHostException();
                return false;
            }
            catch (ConnectException ce)
            {
                HandleConnectException();
                return false;
            }
            catch (SSLHandshakeException sslhe)
            {
                // An SSL handshake failure is reported with the same connection message as a
                // refused connection.
                HandleConnectException();
                return false;
            }
            catch (Exception ex)
            {
                // A timeout reaches this point wrapped as the inner exception, so it is checked
                // here to show the timeout text; any other exception shows its own message.
                if (ex.InnerException is SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.connection_timeout), callerName: "SignIn");
                    return false;
                }
                LogExceptionAndShowMessage(ex, ex.Message, callerName: "SignIn");
                return false;
            }
        }
        /// <summary>
        /// determines what authentication methods are allowed for the currently selected site
        /// </summary>
        /// <returns>TRUE if successful in getting the authentication methods</returns>
        public async Task<bool> FetchAuthMethods()
        {
            try
            {
                var response = await AuthService.GetAuthMethods();
                if (response.HasError)
                {
                    // Unlike SignIn, server errors are not shown, and NativeMethod and LdapMethod
                    // keep whatever values they held before.
                    return false;
                }
                ParseAuthMethods(response.Data.AuthMethods);
                return true;
            }
            catch (RequiresLoginException)
            {
                ShowErrorAndRedirectToLoginScreen();
                return false;
            }
            catch (UnknownHostException uhe)
            {
                HandleUnknownHostException();
                return false;
            }
            catch (ConnectException ce)
            {
                HandleConnectException();
                return false;
            }
            catch (SSLHandshakeException sslhe)
            {
                HandleConnectException();
                return false;
            }
            catch (Exception ex)
            {
                if (ex.InnerException is SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.connection_timeout), callerName: "FetchAuthMethods");
                    return false;
                }
                LogExceptionAndShowMessage(ex, ex.Message, callerName: "FetchAuthMethods");
                return false;
            }
        }

        public async Task ChangePlatform(PlatformSettingsObject platform)
        {
            // Cached checkouts and holds are cleared before the platform switch, so lists from the
            // previous platform are not shown afterwards.
            DependencyContainer.Container.Resolve<MyAccountViewModel>().Checkouts = new List<Checkout>();
            DependencyContainer.Container.Resolve<MyAccountViewModel>().Holds = new List<Hold>();
            await AuthService.ChangePlatform(platform);
        }

        private void ParseAuthMethods(IEnumerable<AuthMethodApiModel> methods)
        {
            foreach (var method in methods)
            {
                // The match ignores case, so "Native" and "NATIVE" both count; other method names
                // are skipped, and if a name repeats, the last entry wins.
                if (method.AuthMethod.ToLowerInvariant() == "native")
                    NativeMethod = new AuthMethod(method);
                if(method.AuthMethod.ToLowerInvariant() == "ldap")
                    LdapMethod = new AuthMethod(method);
            }
        }

        /// <summary>
        /// the native authentication method of the currently selected site
        /// </summary>
        public AuthMethod NativeMethod { get; set; } = new AuthMethod();
        /// <summary>
        /// Both properties start as empty AuthMethod objects, so they are never null, even before a
        /// fetch or when the server returns no LDAP entry.
        /// </summary>
        public AuthMethod LdapMethod { get; set; } = new AuthMethod();
    }
}
