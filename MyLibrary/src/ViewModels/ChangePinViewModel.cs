/*
 * Asks the account service to replace the old PIN with the new one and turns the outcome into a
 * true or false result plus a message for the user. A reported error, a login requirement, host,
 * connection and handshake failures, and other exceptions each get their own handling and return
 * false. Only a response without an error shows the success message and returns true.
 */
using Android.Content;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Java.Net;
using Javax.Net.Ssl;
using MyLibrary.ViewModels;
using Plugin.CurrentActivity;
using System;
using System.Threading.Tasks;

namespace MyLibrary.ViewModels
{
    public class ChangePinViewModel : MobileServicesBaseViewModel
    {
        public async Task<bool> ChangePin(string oldPin, string newPin)
        {
            try
            {
                var response = await AccountService.UpdatePin(oldPin, newPin);
                // An error in the response is reported without an exception, so it is handled here
                // rather than in the catch blocks.
                if (response.HasError)
                {
                    ShowErrorMessage($"{GetResourceString(Resource.String.text_error_changing_pin)}. {GetResourceString(Resource.String.text_enter_details_again)}");
                    return false;
                }

                ShowSuccessMessage(GetResourceString(Resource.String.text_changing_pin_successful));
                return true;
            }
            catch (RequiresLoginException ex)
            {
                ShowErrorAndRedirectToLoginScreen();
                return false;
            }
            catch (UnknownHostException ex)
            {
                HandleUnknownHostException();
                return false;
            }
            catch (ConnectException ex)
            {
                HandleConnectException();
                return false;
            }
            catch (SSLHandshakeException ex)
            {
                // A failed SSL handshake is treated the same as a refused connection.
                HandleConnectException();
                return false;
            }
            catch (Exception ex)
            {
                // A timeout shows up wrapped as the inner exception, so it is checked here to show
                // the timeout text instead of the generic handling.
                if (ex.InnerException is SocketTimeoutException)
                {
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.text_request_timeout), null, nameof(ChangePin));
                    return false;
                }

                LogExceptionAndShowMessage(ex, null, null, nameof(ChangePin));
                return false;
            }
        }
    }
}
