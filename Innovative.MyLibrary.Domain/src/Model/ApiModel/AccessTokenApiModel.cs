using Newtonsoft.Json;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// Body of the token endpoint's answer. ExpiresIn is in seconds; a guest token has no refresh
    /// token.
    /// </summary>
    public class AccessTokenApiModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
