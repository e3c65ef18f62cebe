using Android.Content;
using Java.Net;
using Javax.Net.Ssl;
using MyLibrary.Helpers;
using Plugin.CurrentActivity;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Types;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyLibrary.ViewModels
{
    public class LibrarySearchViewModel : MobileServicesBaseViewModel
    {

        /// <summary>
        /// List of libraries (organizations) that patrons can login to.
        /// 
        /// Multiple libraries are hosted at the same url, so a unique library needs to be specified to log in.
        /// </summary>
        public RangeObservableCollection<LibraryInfo> Libraries = new RangeObservableCollection<LibraryInfo>();

        /// <summary>
        /// Fetches the list of available libraries(Universes) from the mixologist api endpoint.
        /// 
        /// This action will clear the current list of available libraries before loading from the server.
        /// </summary>
        /// <returns>True, if available libraries were loaded from the server. False otherwise.</returns>
        public async Task<bool> FetchLibrariesCommand()
        {
            try
            {
                var response = await LibraryService.GetLibraries();

                // Cleared before the error check, so a service error leaves the list empty rather
                // than showing stale libraries.
                Libraries.Clear();

                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }

                Libraries.AddRange(response.Data);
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
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.connection_timeout), callerName: "FetchLibrariesCommand");
                    return false;
                }
                LogExceptionAndShowMessage(ex, ex.Message, callerName: "FetchLibrariesCommand");
                return false;
            }
        }

        /// <summary>
        /// Gets the latest access token from the mixologist api endpoint and updates it in settings and in database
        /// </summary>
        /// <param name="forceUpdate">indicates that a new request should be made and not to use the cached result if available and not expired</param>
        /// <returns>TRUE if it is successful in getting an access token</returns>
        public async Task<bool> UpdateTokens(bool forceUpdate = true)
        {
            try
            {
                // The first argument is always false here; only forceUpdate comes from the caller.
                var response = await AuthService.UpdateTokens(false, forceUpdate);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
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
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.connection_timeout), callerName: "UpdateTokens");
                    return false;
                }
                LogExceptionAndShowMessage(ex, ex.Message, callerName: "UpdateTokens");
                return false;
            }
        }

        /// <summary>
        /// Overrides the base handler: without a connection on the library list screen, the message
        /// stays up and touching it finishes the current activity.
        /// </summary>
        protected override void HandleUnknownHostException()
        {
            MsgHelper.HideLoading();
            string msg = GetResourceString(Resource.String.internet_connection_message);
            // A duration of one day keeps the toast effectively until the patron touches it.
            TimeSpan? duration = TimeSpan.FromDays(1);
            Action onTouchedAction = CrossCurrentActivity.Current.Activity.Finish;
            Context CurrentContext = CrossCurrentActivity.Current.Activity;
            string okBtn = CrossCurrentActivity.Current.Activity.GetString(Resource.String.dialog_ok);

            MsgHelper.ShowToast(msg, duration, null, null, onTouchedAction, -1,
                CurrentContext, okBtn);


        }

        

    }
}
