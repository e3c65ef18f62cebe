/*
 * Persists app preferences and session data as strings through the cross-platform settings plugin,
 * exposing each one as a typed property. Simple values are parsed back with Convert.ChangeType,
 * while complex ones are stored as JSON and deserialized; GetSetting turns any read or parse
 * failure into the property's default. Platform, auth method and material type map are also cached
 * in fields after the first read. Default locations are kept as one JSON list with an entry per
 * library, keyed by the current library id.
 */
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyLibrary.Managers
{
    public class AppSettingsManager : ISettings
    {
        /// <summary>
        /// Each key names one stored string; changing a key leaves data saved under the old one
        /// unreachable.
        /// </summary>
        private const string IsLicenseAcceptedKey = "IsLicenseAccepted";
        private const string LibrarySocialLinksKey = "LibrarySocialLinks";
        private const string CurrentAuthMethodKey = "CurrentAuthMethod";
        private const string PlatformUriKey = "PlatformUri";
        private const string CurrentLibraryIdKey = "CurrentLibraryId";
        private const string CurrentLibraryNameKey = "CurrentLibraryName";
        private const string CurrentLibraryCodeKey = "CurrentLibraryCode";
        private const string CurrentLibraryBookJacketUrlKey = "CurrentLibraryBookJacketUrl";
        private const string CurrentLibraryContactEmailKey = "CurrentLibraryContactEmail";
        private const string CurrentLibraryContactPhoneKey = "CurrentLibraryContactPhone";
        private const string AccessTokenKey = "AccessToken";
        private const string CurrentLibrarySiteUrlKey = "CurrentLibrarySiteUrl";
        private const string CurrentLibraryBannerUrlKey = "CurrentLibraryBannerUrl";
        private const string CurrentLibraryPatronSearchUrlKey = "CurrentLibraryPatronSearchUrl";
        private const string CanChangePasswordInCurrentLibraryKey = "CanChangePasswordInCurrentLibrary";
        private const string CanChangeEmailInCurrentLibraryKey = "CanChangeEmailInCurrentLibrary";
        private const string RefreshTokenKey = "RefreshToken";
        private const string TokenExpiresInKey = "TokenExpiresIn";
        private const string UsernameKey = "Username";
        private const string IsEmulatorKey = "IsEmulator";
        private const string FirstLaunchKey = "FirstLaunch";
        private const string ShowScannableBarcodeKey = "ShowScannableBarcode";
        private const string DefaultLocationsStringKey = "DefaultLocationsString";
        private const string CurrentVersionKey = "CurrentVersion";
        private const string MaterialTypeMapKey = "MaterialTypeMap";
        private const string IsKeywordSearchAvailableKey = "IsKeywordSearchAvailable";
        private const string SiteCategoryKey = "SiteCategoryKey";
        private const string EventsKey = "EventsKey";
        private const string HoursAndLocationsKey = "HoursAndLocationsKey";

        /// <summary>
        /// Cached copies for the three properties below that read JSON; their setters update both
        /// the field and storage.
        /// </summary>
        private PlatformSettingsObject _currentPlatform;
        private AuthMethod _currentMethod;
        private List<MaterialTypeMapApiModel> _materialTypeKeywordSearch;

        public bool IsLicenseAccepted
        {
            get => GetSetting(IsLicenseAcceptedKey, false);
            // Stored as "True" or "False", which Convert.ChangeType parses back; when the key is
            // absent the empty string fails to parse and false is returned.
            set => SetSetting(IsLicenseAcceptedKey, value.ToString());
        }

        public PlatformSettingsObject Platform
        {
            get
            {
                // A cached platform counts only if HasData is true; otherwise the choice is
                // rebuilt from the known platform list.
                if (_currentPlatform != null && _currentPlatform.HasData)
                {
                    return _currentPlatform;
                }

                const string searchPlatform = "GEO Prod: api.talnevio.com";

                // Falls back to a fixed platform name, then to the first entry of the list if that
                // name is missing, so the list must not be empty.
                var retVal = MyLibraryUris.AllPlatFormsUri().FirstOrDefault(x => x.PlatformName == searchPlatform) ?? MyLibraryUris.AllPlatFormsUri()[0];

                var storedPlatform = GetSetting<PlatformSettingsObject>(PlatformUriKey, null, true);

                if (storedPlatform != null && storedPlatform.HasData)
                {
                    // A stored platform is honored only by name and replaced by the matching list
                    // entry, so its fields come from the list; an unknown name keeps the default.
                    var foundPlatform = MyLibraryUris.AllPlatFormsUri().FirstOrDefault(x => x.PlatformName == storedPlatform.PlatformName);
                    retVal = foundPlatform ?? retVal;
                }

                _currentPlatform = retVal;
                // Writing the resolved choice back means later launches start from it even when
                // nothing was stored.
                SetSetting(PlatformUriKey, JsonConvert.SerializeObject(retVal));
                return retVal;
            }
            set
            {
                _currentPlatform = value;
                SetSetting(PlatformUriKey, JsonConvert.SerializeObject(value));
            }
        }

        public AuthMethod CurrentMethod
        {
            get
            {
                // When nothing is stored the field stays null, so each get reads storage again.
                if (_currentMethod == null)
                {
                    var jsonModel = GetSetting<AuthMethodJsonModel>(CurrentAuthMethodKey, null, true);
                    _currentMethod = jsonModel == null ? null : new AuthMethod(jsonModel);
                }
                return _currentMethod;
            }
            set
            {
                _currentMethod = value;
                // Null removes the key instead of storing it, so a later get returns null.
                if (_currentMethod == null)
                {
                    DeleteSetting(CurrentAuthMethodKey);
                    return;
                }

                var jsonModel = _currentMethod.JsonModel;
                SetSetting(CurrentAuthMethodKey, JsonConvert.SerializeObject(jsonModel));
            }
        }

        public List<MaterialTypeMapApiModel> MaterialTypesKeywordSearchFiltering
        {
            get
            {
                // Only a non-null list is cached; with no stored map every get re-reads storage
                // and hands back a new empty list, so changes made to that list are not kept.
                if (_materialTypeKeywordSearch != null)
                {
                    return _materialTypeKeywordSearch;
                }

                List<MaterialTypeMapApiModel> result = null;

                var storedData = GetSetting<List<MaterialTypeMapApiModel>>(MaterialTypeMapKey, null, true);
                if (storedData != null)
                {
                    result = storedData;
                }

                _materialTypeKeywordSearch = result;
                SetSetting(MaterialTypeMapKey, JsonConvert.SerializeObject(result));

                return result ?? new List<MaterialTypeMapApiModel>();
            }
            set
            {
                _materialTypeKeywordSearch = value;
                SetSetting(MaterialTypeMapKey, JsonConvert.SerializeObject(value));
            }
        }

        public List<SocialMediaLink> LibrarySocialLinks
        {
            // Unlike the cached lists, this deserializes storage on every get and returns a new
            // empty list when nothing is stored.
            get => GetSetting<List<SocialMediaLink>>(LibrarySocialLinksKey, null, true) ?? new List<SocialMediaLink>();
            set => SetSetting(LibrarySocialLinksKey, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Signed-in state depends only on a non-empty refresh token, not on the access token or
        /// its expiry.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(RefreshToken);

        public int CurrentLibraryId
        {
            // Stored as decimal text; an absent or unparsable value yields 0, which
            // GetCurrentDefaultLocation treats as no library.
            get => GetSetting(CurrentLibraryIdKey, 0);
            set => SetSetting(CurrentLibraryIdKey, value.ToString());
        }

        public string CurrentLibraryName
        {
            // GetSetting reads an absent key as the empty string and converting string to string
            // cannot fail, so string properties return empty when unset.
            get => GetSetting<string>(CurrentLibraryNameKey, string.Empty);
            set => SetSetting(CurrentLibraryNameKey, value);
        }

        public string CurrentLibraryCode
        {
            get => GetSetting<string>(CurrentLibraryCodeKey, string.Empty);
            set => SetSetting(CurrentLibraryCodeKey, value);
        }

        public string CurrentLibraryBookJacketUrl
        {
            get => GetSetting<string>(CurrentLibraryBookJacketUrlKey, string.Empty);
            set => SetSetting(CurrentLibraryBookJacketUrlKey, value);
        }

        public string CurrentLibraryContactEmail
        {
            get => GetSetting<string>(CurrentLibraryContactEmailKey, string.Empty);
            set => SetSetting(CurrentLibraryContactEmailKey, value);
        }
        public string CurrentLibraryContactPhone
        {
            get => GetSetting<string>(CurrentLibraryContactPhoneKey, string.Empty);
            set => SetSetting(CurrentLibraryContactPhoneKey, value);
        }

        public string AccessToken
        {
            get => GetSetting<string>(AccessTokenKey, string.Empty);
            set => SetSetting(AccessTokenKey, value);
        }

        public string CurrentLibrarySiteUrl
        {
            get => GetSetting<string>(CurrentLibrarySiteUrlKey, string.Empty);
            set => SetSetting(CurrentLibrarySiteUrlKey, value);
        }

        public string CurrentLibraryBannerUrl
        {
            get => GetSetting<string>(CurrentLibraryBannerUrlKey, string.Empty);
            set => SetSetting(CurrentLibraryBannerUrlKey, value);
        }

        public string CurrentLibraryPatronSearchUrl
        {
            get => GetSetting<string>(CurrentLibraryPatronSearchUrlKey, string.Empty);
            set => SetSetting(CurrentLibraryPatronSearchUrlKey, value);
        }

        public bool CanChangePasswordInCurrentLibrary
        {
            // These two default to true, so password and email changes count as allowed until
            // stored otherwise.
            get => GetSetting(CanChangePasswordInCurrentLibraryKey, true);
            set => SetSetting(CanChangePasswordInCurrentLibraryKey, value.ToString());
        }

        public bool CanChangeEmailInCurrentLibrary
        {
            get => GetSetting(CanChangeEmailInCurrentLibraryKey, true);
            set => SetSetting(CanChangeEmailInCurrentLibraryKey, value.ToString());
        }

        public string RefreshToken
        {
            get => GetSetting<string>(RefreshTokenKey, string.Empty);
            set => SetSetting(RefreshTokenKey, value);
        }

        public DateTime TokenExpiresIn
        {
            // Stored as JSON text; an absent or unreadable value gives new DateTime(), which is
            // DateTime.MinValue.
            get => GetSetting(TokenExpiresInKey, new DateTime(), true);
            set => SetSetting(TokenExpiresInKey, JsonConvert.SerializeObject(value));
        }

        public string Username
        {
            get => GetSetting<string>(UsernameKey, string.Empty);
            set => SetSetting(UsernameKey, value);
        }

        // This is the setting for if the app has been installed on an emulator 
        // for testing purposes.
        public bool IsEmulator
        {
            get => GetSetting(IsEmulatorKey, false);
            set => SetSetting(IsEmulatorKey, value.ToString());
        }

        public bool FirstLaunch
        {
            get => GetSetting(FirstLaunchKey, false);
            set => SetSetting(FirstLaunchKey, value.ToString());
        }

        public bool ShowScannableBarcode
        {
            get => GetSetting(ShowScannableBarcodeKey, false);
            set => SetSetting(ShowScannableBarcodeKey, value.ToString());
        }

        /// <summary>
        /// Private: callers go through AddDefaultLocation and GetCurrentDefaultLocation, which keep
        /// a JSON list of DefaultLocationObject entries here.
        /// </summary>
        private string DefaultLocationsString
        {
            get => GetSetting<string>(DefaultLocationsStringKey, string.Empty);
            set => SetSetting(DefaultLocationsStringKey, value);
        }
        public string CurrentVersion
        {
            get => GetSetting<string>(CurrentVersionKey, string.Empty);
            set => SetSetting(CurrentVersionKey, value);
        }
        public bool IsKeywordSearchAvailable
        {
            get => GetSetting(IsKeywordSearchAvailableKey, false);
            set => SetSetting(IsKeywordSearchAvailableKey, value.ToString());
        }

        public SiteCategory SiteCategory
        {
            // The enum is written by Json.NET as its number by default; an absent or unreadable
            // value falls back to Unknown.
            get => GetSetting(SiteCategoryKey, SiteCategory.Unknown, true);
            set => SetSetting(SiteCategoryKey, JsonConvert.SerializeObject(value));
        }

        public string EventsLibraryUrl
        {
            get => GetSetting<string>(EventsKey, string.Empty);
            set => SetSetting(EventsKey, value);
        }

        public string HoursAndLocationsLibraryUrl
        {
            get => GetSetting<string>(HoursAndLocationsKey, string.Empty);
            set => SetSetting(HoursAndLocationsKey, value);
        }

        /// <summary>
        /// Builds a fresh token string on every read; nothing is stored.
        /// </summary>
        public string JwtToken => new JsonWebToken("IIIJWT").ToString();

        /// <summary>
        /// Replaces the current library's entry and keeps every other library's, so each library id
        /// has at most one default. Example: library 7 with code MAIN and name Central stores
        /// LibraryId 7 with DefaultLocation "MAIN_Central". A null location leaves storage
        /// unchanged.
        /// </summary>
        public void AddDefaultLocation(Location location)
        {
            if (location == null) { return; }

            var locationObjects = new List<DefaultLocationObject>();

            var thisDefaultLocationObject = new DefaultLocationObject
            {
                LibraryId = CurrentLibraryId,
                DefaultLocation = $"{location.Code}_{location.Name}"
            };

            // Both branches append the new entry last; the non-empty branch first drops any
            // existing entry with the same library id.
            if (!string.IsNullOrEmpty(DefaultLocationsString))
            {
                var defaults = JsonConvert.DeserializeObject<List<DefaultLocationObject>>(DefaultLocationsString);
                foreach (var defaultLocationObject in defaults)
                {
                    if (defaultLocationObject.LibraryId != CurrentLibraryId)
                        locationObjects.Add(defaultLocationObject);
                }

                locationObjects.Add(thisDefaultLocationObject);
            }
            else
            {
                locationObjects.Add(thisDefaultLocationObject);
            }

            DefaultLocationsString = JsonConvert.SerializeObject(locationObjects);
        }

        public Location GetCurrentDefaultLocation()
        {
            // Returns null when no library is selected, nothing is stored, or the current library
            // has no entry.
            if (CurrentLibraryId == 0) return null;
            if (string.IsNullOrEmpty(DefaultLocationsString)) return null;

            var defaultLocationObjects = JsonConvert.DeserializeObject<List<DefaultLocationObject>>(DefaultLocationsString);

            DefaultLocationObject defaultLocation =
                defaultLocationObjects.FirstOrDefault(dl => dl.LibraryId == CurrentLibraryId);

            if (string.IsNullOrEmpty(defaultLocation?.DefaultLocation)) { return null; }

            // Reverses the "code_name" text from AddDefaultLocation by splitting on underscores
            // and taking the first two pieces: "MAIN_Central" gives code MAIN and name Central.
            return new Location
            {
                Code = defaultLocation.DefaultLocation.Split('_')[0],
                Name = defaultLocation.DefaultLocation.Split('_')[1],
            };
        }

    #region Settings Access
        /// <summary>
        /// Reads the raw string, empty when the key is absent, then either deserializes it as JSON
        /// or converts it with Convert.ChangeType. Every exception is caught, so defaultValue is
        /// returned for missing, malformed or unconvertible data; for example "" as int throws
        /// FormatException and yields 0.
        /// </summary>
        private T GetSetting<T>(string key, T defaultValue, bool deserializeFromJson = false)
        {
            var stringVal = CrossSettings.Current.GetValueOrDefault(key, string.Empty);

            try
            {
                if (deserializeFromJson)
                    return JsonConvert.DeserializeObject<T>(stringVal);

                // At this point T could be a bool, an int, a string, etc.  
                // Convert.ChangeType will convert it to whatever it needs to be.
                return (T)Convert.ChangeType(stringVal, typeof(T));
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (Exception)
            {
                // legit return for when something is empty
                return defaultValue;
            }
        }

        /// <summary>
        /// Every value is written as a string; callers serialize or call ToString first, matching
        /// how GetSetting parses.
        /// </summary>
        private void SetSetting(string key, string value)
        {
            CrossSettings.Current.AddOrUpdateValue(key, value);
        }

        /// <summary>
        /// Removes the key so later reads fall back to each property's default.
        /// </summary>
        private void DeleteSetting(string key)
        {
            CrossSettings.Current.Remove(key);
        }
        #endregion
    }

    /// <summary>
    /// One stored default-location entry: the library it belongs to and its location as "code_name"
    /// text.
    /// </summary>
    public class DefaultLocationObject
    {
        public int LibraryId { get; set; }
        public string DefaultLocation { get; set; }
    }
}
