/*
 * Keeps the relative paths of the web API calls and builds the list of platforms the app can point
 * at. Paths with {0}, {1} or {2} are format strings the caller fills: BibItemCopies with 12, 0 and
 * 20 becomes bibs/12/items?start=0&count=20. AllPlatFormsUri builds a new list on each call, with
 * production first and this machine second. It reads the environment setting every time, so a
 * changed setting shows up on the next call.
 */
using System;
using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Domain
{
    /// <summary>
    /// The catalogue web API's addresses: the platforms the app can talk to, and the paths of its calls,
    /// relative to the platform's ApiBaseUri (token calls: AuthBaseUri).
    /// </summary>
    public static class MyLibraryUris
    {
        /// <summary>
        /// These two names become the PlatformName values of the entries AllPlatFormsUri returns.
        /// </summary>
        public const string ProductionPlatformName = "GEO Prod: api.talnevio.com";
        public const string LocalPlatformName = "This machine";

        /// <summary>
        /// Names the environment setting that holds the address of the catalogue server on this machine,
        /// for example http://127.0.0.1:5080/.
        /// </summary>
        public const string LocalServerSetting = "MYLIBRARY_LOCAL_SERVER";

        public const string GetOAuthToken = "token";
        public const string Versions = "versions";
        public const string AuthMethods = "authmethods?locale={0}";
        public const string Profile = "patron/profile";
        public const string Holds = "patron/holds";
        public const string Fines = "patron/fines";
        public const string Checkouts = "patron/checkouts";
        public const string EtitleCheckouts = "patron/etitles";
        public const string Notifications = "notifications";
        public const string Features = "features";
        public const string GetLibraries = "libraries";
        public const string Library = "libraries/{0}";
        public const string GetMaterialTypes = "materialtypes?locale={0}";
        public const string BibRecord = "bibs/{0}";
        public const string BibRecordSearch = "bibs?isbn={0}";
        public const string BibItemCopies = "bibs/{0}/items?start={1}&count={2}";
        public const string HoldLocations = "holdlocations";
        /// <summary>
        /// The same path as Holds, but a separate constant, so changing one leaves the other as it
        /// is.
        /// </summary>
        public const string PlaceHoldPhysicalBook = "patron/holds";
        public const string FreezePhysicalHold = "patron/holds/{0}";
        public const string RenewCheckout = "patron/checkouts/{0}";
        public const string CheckouteBook = "etitles/checkouts";
        public const string CancelCheckin = "etitles/checkouts/{0}/{1}";
        public const string PlaceHoldeBook = "etitles/holds";
        public const string CanceleBookHold = "etitles/holds/{0}/{1}";
        public const string KeywordSearch = "search";

        public static List<PlatformSettingsObject> AllPlatFormsUri()
        {
            // Null when the setting is absent; the next line treats an empty value the same way,
            // and both fall back to the default address.
            var local = Environment.GetEnvironmentVariable(LocalServerSetting);
            if (string.IsNullOrEmpty(local)) local = "http://127.0.0.1:5080/";
            // The trailing slash keeps api/v1/ and auth/ as path segments: a setting ending in
            // :8080 would otherwise give :8080api/v1/.
            if (!local.EndsWith("/")) local += "/";

            // New objects on every call, so a caller that edits an entry does not change what
            // later calls return.
            return new List<PlatformSettingsObject>
            {
                new PlatformSettingsObject
                {
                    PlatformName = ProductionPlatformName,
                    ApiBaseUri = "https://api.talnevio.com/api/v1/",
                    AuthBaseUri = "https://api.talnevio.com/auth/",
                    HasData = true
                },
                new PlatformSettingsObject
                {
                    PlatformName = LocalPlatformName,
                    ApiBaseUri = local + "api/v1/",
                    AuthBaseUri = local + "auth/",
                    HasData = true
                }
            };
        }
    }
}
