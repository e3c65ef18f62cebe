/*
 * Shared settings for the current library, its URLs and features, and the signed-in session's
 * tokens and auth method. Most members are read-write; JwtToken and IsAuthenticated are get-only
 * and cannot be assigned through this interface.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System;
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface ISettings
    {
        string Username { get; set; }

        string CurrentVersion { get; set; }

        /// <summary>
        /// An int, matching the ids taken by ILibraryRepository.GetLibrary and
        /// ILibraryStorage.GetLibrary.
        /// </summary>
        int CurrentLibraryId { get; set; }

        string CurrentLibraryBookJacketUrl { get; set; }

        string CurrentLibrarySiteUrl { get; set; }

        string EventsLibraryUrl { get; set; }

        string HoursAndLocationsLibraryUrl { get; set; }

        string CurrentLibraryPatronSearchUrl { get; set; }

        bool ShowScannableBarcode { get; set; }

        string CurrentLibraryBannerUrl { get; set; }

        List<SocialMediaLink> LibrarySocialLinks { get; set; }

        SiteCategory SiteCategory { get; set; }

        bool CanChangePasswordInCurrentLibrary { get; set; }

        bool CanChangeEmailInCurrentLibrary { get; set; }

        string JwtToken { get; }

        string AccessToken { get; set; }

        string RefreshToken { get; set; }

        bool IsAuthenticated { get; }

        string CurrentLibraryName { get; set; }

        bool FirstLaunch { get; set; }

        bool IsLicenseAccepted { get; set; }

        /// <summary>
        /// A DateTime, so it holds a point in time rather than a duration.
        /// </summary>
        DateTime TokenExpiresIn { get; set; }

        AuthMethod CurrentMethod { get; set; }

        PlatformSettingsObject Platform { get; set; }
    }
}
