using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service for updating email address.
    /// </summary>
    internal class EmailUpdateModel
    {
        /// <summary>
        /// The email address
        /// </summary>
        /// <value>
        /// The email address of the user
        /// </value>
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
    }
}
