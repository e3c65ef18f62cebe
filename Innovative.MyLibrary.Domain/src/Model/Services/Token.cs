namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Tokens from the sign-in service. ExpiresIn is in seconds; a guest token has no refresh token.
    /// </summary>
    public class Token
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public int ExpiresIn { get; set; }
    }
}
