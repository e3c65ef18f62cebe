using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.Http.Model
{
    /// <summary>
    /// Model to send to web service for keyword searches.
    /// </summary>
    internal class KeywordSearchModel
    {
        /// <summary>
        /// The language
        /// </summary>
        /// <value>
        /// The two-character ISO language code (e.g. EN for English, SP for Spanish)
        /// </value>
        [JsonProperty(PropertyName = "language")]
        public string Language { get; set; }

        /// <summary>
        /// The limit
        /// </summary>
        /// <value>
        /// The integer limit for paging
        /// </value>
        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }

        /// <summary>
        /// The offset
        /// </summary>
        /// <value>
        /// The integer offset for paging.
        /// </value>
        [JsonProperty(PropertyName = "offset")]
        public int Offset { get; set; }

        /// <summary>
        /// The text to search against
        /// </summary>
        /// <value>
        /// The string serach term
        /// </value>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        /// <summary>
        /// The material type
        /// </summary>
        /// <value>
        /// The material string type.
        /// </value>
        [JsonProperty(PropertyName = "mattype")]
        public string MaterialType { get; set; }
    }
}
