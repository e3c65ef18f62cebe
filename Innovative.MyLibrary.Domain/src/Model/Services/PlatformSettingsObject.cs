namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// A platform the app can talk to: the base addresses of the web API and of its sign-in service.
    /// It is stored as JSON in the settings.
    /// </summary>
    public class PlatformSettingsObject
    {
        public string PlatformName { get; set; }

        public string ApiBaseUri { get; set; }

        public string AuthBaseUri { get; set; }

        public bool HasData { get; set; }
    }
}
