using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service when renewing a checkout.
    /// </summary>
    internal class RenewCheckoutModel
    {
        /// <summary>
        /// The override token
        /// </summary>
        /// <value>
        /// The  unencrypted override confirmation token returned from 
        /// RenewCheckoutConfirm with a 402 Payment Required response.
        /// If provided, you can omit the Override property.
        /// </value>
        [JsonProperty(PropertyName = "overrideToken")]
        public string OverrideToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="RenewCheckoutModel"/> is override.
        /// </summary>
        /// <value>
        ///   <c>true</c> if override; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "override")]
        public bool Override { get; set; }
    }
}
