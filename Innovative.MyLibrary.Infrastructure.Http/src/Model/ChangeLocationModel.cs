using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service when modifying a hold for a patron.
    /// </summary>
    internal class ChangeLocationModel
    {
        /// <summary>
        /// The pickup location
        /// </summary>
        /// <value>
        /// The pickup location of the hold. you could pass one of these
        /// shortcuts of them. 
        ///     nearest - name of the library where both the user and the item reside
        ///     user - name of the library where the user resides
        ///     item - name of the library where the item resides
        ///     {location code for a library} - The name of the library
        /// </value>
        [JsonProperty(PropertyName = "pickupLocation")]
        public string PickupLocation { get; set; }
    }
}
