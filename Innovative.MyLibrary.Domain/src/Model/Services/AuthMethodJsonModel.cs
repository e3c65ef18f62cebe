namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// The sign-in method as it is kept in the settings.
    /// </summary>
    public class AuthMethodJsonModel
    {
        public AuthMethodName AuthMethodName { get; set; }

        public bool IsMethodAvailable { get; set; }

        public string PatronIdPrompt { get; set; }

        public string PatronSecretPrompt { get; set; }
    }
}
