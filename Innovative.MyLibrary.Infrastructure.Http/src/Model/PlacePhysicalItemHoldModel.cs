using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service when placing a physical hold.
    /// </summary>
    internal class PlacePhysicalItemHoldModel
    {
        /// <summary>
        /// The override token
        /// </summary>
        /// <value>
        /// The unencrypted override confirmation token 
        /// returned from PlacePhysicalItemHold with a 402 Payment Required response.
        /// If the original confirmation token has expired, or the client doesn’t 
        /// have it, re-submit this request with Override set to true and OverrideToken omitted to get a new one.
        /// </value>
        [JsonProperty(PropertyName = "overrideToken", NullValueHandling=NullValueHandling.Ignore)]
        public string OverrideToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="PlacePhysicalItemHoldModel"/> is override.
        /// </summary>
        /// <value>
        ///   <c>true</c> if override; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "override")]
        public bool Override { get; set; }

        /// <summary>
        /// The bib number
        /// </summary>
        /// <value>
        /// The catalog number of the item to hold.
        /// </value>
        [JsonProperty(PropertyName = "bibNumber")]
        public string BibNumber { get; set; }

        /// <summary>
        /// The pickup location code
        /// </summary>
        /// <value>
        /// The code of the library where the hold should be picked up. 
        /// If this field is not present, you must submit a request to the 
        /// PlacePhysicalHoldLocationSelect resource, which will return the bib 
        /// number of this hold and a list of pickup locations to use in this location field.
        /// </value>
        [JsonProperty(PropertyName = "pickupLocCode")]
        public string PickupLocationCode { get; set; }
    }
}
