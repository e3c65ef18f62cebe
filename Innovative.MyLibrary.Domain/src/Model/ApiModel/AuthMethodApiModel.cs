namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One sign-in method: its name ("native" or "ldap") and the prompts for the card number and PIN.
    /// </summary>
    public class AuthMethodApiModel
    {
        public string AuthMethod { get; set; }

        public string PatronIdPrompt { get; set; }

        public string PatronSecretPrompt { get; set; }
    }
}
