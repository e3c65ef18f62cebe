using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service for updating PIN.
    /// </summary>
    internal class PinUpdateModel
    {
        /// <summary>
        /// The old pin
        /// </summary>
        /// <value>
        /// The old pin
        /// </value>
        [JsonProperty(PropertyName = "oldPin")]
        public string OldPin { get; set; }

        /// <summary>
        /// The new pin
        /// </summary>
        /// <value>
        /// The new pin
        /// </value>
        [JsonProperty(PropertyName = "newPin")]
        public string NewPin { get; set; }
    }
}
