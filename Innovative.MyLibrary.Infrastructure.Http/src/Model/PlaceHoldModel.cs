using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service when placing an ebook hold.
    /// </summary>
    internal class PlaceHoldModel
    {
        /// <summary>
        /// The vendor item identifier
        /// </summary>
        /// <value>
        /// The vendor created item 
        /// ID included in the request. Required. (Used to execute the ILL when accepted in BLC.)
        /// </value>
        [JsonProperty(PropertyName = "vendorItemId")]
        public string VendorItemId { get; set; }

        /// <summary>
        /// The vendor
        /// </summary>
        /// <value>
        /// Data included in the request identifying the vendor associated 
        /// with the hold being placed. Required for vendor managed access.
        /// </value>
        [JsonProperty(PropertyName = "vendor")]
        public string Vendor { get; set; }

        /// <summary>
        /// The href associated with the hold place button
        /// </summary>
        /// <value>
        /// The hold href
        /// </value>
        [JsonProperty(PropertyName = "holdHref")]
        public string HoldHref { get; set; }

        /// <summary>
        /// The method associated with the hold place button
        /// </summary>
        /// <value>
        /// The hold method
        /// </value>
        [JsonProperty(PropertyName = "holdMethod")]
        public string HoldMethod { get; set; }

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
