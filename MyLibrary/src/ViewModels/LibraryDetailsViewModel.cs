using Android.App;
using Android.Graphics;
using Java.Net;
using Javax.Net.Ssl;
using MyLibrary.Helpers;
using Plugin.CurrentActivity;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.Exceptions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Resourses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

namespace MyLibrary.ViewModels
{
    /// <summary>
    /// LibraryDetailsViewModel is used to fetch the details of the currently selected library
    /// </summary>
    public class LibraryDetailsViewModel : MobileServicesBaseViewModel
    {
        /// <summary>
        /// The currently selected library
        /// </summary>
        public Library Library { get; set; }
        /// <summary>
        /// Updates the current library with the latest stored library data
        /// </summary>
        /// <returns>TRUE if the name of the currently selected library is different since the last call to check library changed</returns>
        public async Task<bool> CheckLibraryChanged()
        {
            // Uses the id of the library already held, falling back to the stored current library
            // id when none has been loaded yet.
            var storedLibrary = await LibraryService.GetLibrary(Library?.Id ?? _settings.CurrentLibraryId);
            // A missing stored library leaves the current Library untouched and reports no change.
            if (storedLibrary?.Data == null)
            {
                return false;
            }
            // Compared before Library is replaced, so the first call after a null Library reports
            // a change whenever the stored name is not null.
            var nameChanged = !string.Equals(Library?.Name, storedLibrary.Data.Name);
            Library = storedLibrary.Data;
            return nameChanged;
        }

        /// <summary>
        /// Fetches the library details by calling the fetch commands for everything that is included in the library details call- library,
        /// material types keyword search list, features, etc.
        /// </summary>
        /// <param name="id">id of the library whose details should be fetched</param>
        /// <returns>TRUE if all of the fetching was successful for the library details</returns>
        public async Task<bool> FetchLibraryCommand(int id)
        {
            // Sent with any unexpected exception so the log shows which library id failed.
            var extraData = new Dictionary<string, string>() { { "id", id.ToString() } };
            try
            {
                var response = await LibraryService.GetLibrary(id: id);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
                // Settings below are only refreshed when the service returned a library; a null
                // Data still falls through to the material type and feature fetches.
                Library = response.Data;
                if (Library != null)
                {
                    _settings.CurrentLibraryBookJacketUrl = Library.BookJacketUrl;

                    // The "Website" link takes precedence over SiteUrl, which is only used when no
                    // such link exists or its Url is null.
                    _settings.CurrentLibrarySiteUrl = Library.Links.Find(l => l.LinkCategory == "Website")?.Url
                    ?? Library.SiteUrl;

                    // Stored as an empty string rather than null when the library has no "Events"
                    // link.
                    _settings.EventsLibraryUrl = Library.Links.Find(l => l.LinkCategory == "Events")?.Url ?? string.Empty;

                    _settings.HoursAndLocationsLibraryUrl = Library.Links.Find(l => l.LinkCategory == "Hours and Locations")?.Url ?? string.Empty;

                    _settings.CurrentLibraryPatronSearchUrl = Library.PatronSearchUrl;

                    _settings.ShowScannableBarcode = Library.ShowScannableBarcode;

                    _settings.CurrentLibraryBannerUrl = Library.LogoUrl;

                    _settings.LibrarySocialLinks = Library.SocialMediaLinks;

                    // Set before FetchMaterialTypes runs, because GetDefaultMaterialTypes reads
                    // SiteCategory to pick its defaults.
                    _settings.SiteCategory = Library.SiteCategory;

                    _settings.CanChangePasswordInCurrentLibrary = Library.CanEditPin;

                    _settings.CanChangeEmailInCurrentLibrary = Library.CanEditEmail;
                }
                // The results of these two fetches are ignored; they show their own messages, and
                // this method still returns TRUE once the library itself was loaded.
                await FetchMaterialTypes();

                await FetchFeatures();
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
                // A socket timeout wrapped as the inner exception fails silently here, with no log
                // and no message.
                if (ex.InnerException is SocketTimeoutException)
                {
                    return false;
                }
                LogExceptionAndShowMessage(ex, extraData: extraData);
                return false;
            }
        }
        /// <summary>
        /// Fetches the features for the currently selected library
        /// </summary>
        /// <returns>TRUE if the fetching of the features is successful</returns>
        public async Task<bool> FetchFeatures()
        {
            try
            {
                var response = await LibraryService.GetAvailableFeatures();
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
                // Only the keyword search feature is read; when the server omits it, the
                // previously stored availability is kept.
                var keywordSearch = response.Data.FirstOrDefault(feature => feature.FeatureName == Consts.Features.KeywordSearch);
                if (keywordSearch != null)
                {
                    _settings.IsKeywordSearchAvailable = keywordSearch.IsAvailable;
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
                // Timeouts are swallowed without a message, unlike the other fetch methods that
                // show connection_timeout.
                if (ex.InnerException is SocketTimeoutException)
                {
                    return false;
                }
                LogExceptionAndShowMessage(ex, message: ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Fetches the material types from the server, keeping those that have a code and a secondary material type category,
        /// and falls back to the default material types when none are left
        /// </summary>
        /// <returns>TRUE if the fetch was successful</returns>
        public async Task<bool> FetchMaterialTypes()
        {
            try
            {
                var response = await LibraryService.GetMaterialTypes();
                // Service errors are not shown to the patron here and the stored material types
                // stay as they were.
                if (response.HasError)
                {
                    return false;
                }
                var materials = new List<MaterialTypeMapApiModel>();
                foreach (var mat in response.Data)
                {
                    // Entries lacking either a code or a secondary category are dropped; if all
                    // are dropped the defaults are stored instead of an empty list.
                    if (!string.IsNullOrEmpty(mat.Code) && !string.IsNullOrEmpty(mat.SecondaryMaterialTypeCategory))
                    {
                        materials.Add(mat);
                    }
                }

                _settings.MaterialTypesKeywordSearchFiltering = materials.Any() ? materials : GetDefaultMaterialTypes();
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
                    return false;
                }
                LogExceptionAndShowMessage(ex, message: ex.Message);
                return false;
            }
        }
        /// <summary>
        /// determines the proper default material types
        /// </summary>
        /// <returns>the default material types</returns>
        private List<MaterialTypeMapApiModel> GetDefaultMaterialTypes()
        {
            // Every site category other than Polaris, including an unset one, gets the Sierra
            // defaults.
            switch (_settings.SiteCategory)
            {
                default:
                    return Consts.DefaultMaterialsSierra;
                case SiteCategory.Polaris:
                    return Consts.DefaultMaterialsPolaris;
            }
        }
        /// <summary>
        /// uses the version number retrieved from the server and the version number from the app to determine
        /// whether a forced update of the app is required
        /// </summary>
        /// <param name="currentVersion">the version number for the current version of the mobile (XXX.XXX.XXXX.X)</param>
        /// <returns>TRUE if the comparing of the current version and new version is successful</returns>
        public async Task<bool> CompareVersion(string currentVersion)
        {
            // Once the first launch version check is recorded, no request is made and FALSE is
            // returned.
            if (AuthService.FirstLaunchVersionChecked)
            {
                return false;
            }
            try
            {
                // The assignment stores currentVersion in settings and also passes it as the
                // argument.
                var response = await AuthService.GetActualVersion(_settings.CurrentVersion = currentVersion);
                if (response.HasError)
                {
                    HandleListOfErrors(response.ErrorList);
                    return false;
                }
                // An update prompt is only an alert; TRUE is returned whether or not an update is
                // required.
                if (response.Data.UpdateRequired)
                {
                    MsgHelper.ShowAlertMessage(GetResourceString(Resource.String.update_message), null, null);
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
                    LogExceptionAndShowMessage(ex, CrossCurrentActivity.Current.Activity.GetString(Resource.String.connection_timeout), callerName: "CompareVersion");
                    return false;
                }
                LogExceptionAndShowMessage(ex, message: ex.Message, callerName: "CompareVersion");
                return false;
            }
        }
    }
}
