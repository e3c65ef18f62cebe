using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Java.Net;
using Javax.Net.Ssl;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Plugin.CurrentActivity;

namespace MyLibrary.ViewModels
{
    public class LibraryContactViewModel : MobileServicesBaseViewModel
    {

        // The currently selected library
        private Library _library;
        /// <summary>
        /// Raises a property change on every set, even when the same library is assigned again.
        /// </summary>
        public Library Library
        {
            get { return _library; }
            private set
            {
                _library = value;
                OnPropertyChanged(nameof(Library));
            }
        }

        /// <summary>
        /// Fetches the library details for the currently selected library
        /// </summary>
        /// <param name="libraryId">id of the library whose details should be fetched</param>
        /// <param name="useCache">determines where to look for the data, the cache or through a http request</param>
        /// <returns>TRUE if the fetching of the library details was a success</returns>
        public async Task<bool> FetchLibraryDetail(int libraryId, bool useCache)
        {
            var extraData = new Dictionary<string, string>() { { "libraryId", libraryId.ToString() } };
            try
            {
                // useCache decides whether the service may answer from its cache instead of making
                // a request.
                var response = await LibraryService.GetLibrary(libraryId, useCache);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
                // Library may be set to null when the service returns no data; the fetch still
                // counts as a success.
                Library = response.Data;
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
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.connection_timeout), callerName: "FetchLibraryDetail");
                    return false;
                }
                LogExceptionAndShowMessage(ex, extraData: extraData);
                return false;
            }
        }
    }
}
