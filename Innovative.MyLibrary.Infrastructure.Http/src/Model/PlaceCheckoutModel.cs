using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service when placing a checkout.
    /// </summary>
    internal class PlaceCheckoutModel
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
        /// Data included in the request identifying the vendor associated with the checkout being placed. Required for vendor managed access.
        /// </value>
        [JsonProperty(PropertyName = "vendor")]
        public string Vendor { get; set; }

        /// <summary>
        /// The href associated with the checkout place button
        /// </summary>
        /// <value>
        /// The checkout href
        /// </value>
        [JsonProperty(PropertyName = "checkoutHref")]
        public string CheckoutHref { get; set; }

        /// <summary>
        /// The method associated with the checkout place button
        /// </summary>
        /// <value>
        /// The checkout method
        /// </value>
        [JsonProperty(PropertyName = "checkoutMethod")]
        public string CheckoutMethod { get; set; }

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
