/*
 * Carries the description of one title as the server sends it. BibliographicDetail has the same
 * fields, but holds RequestabilityType as a RequestabilityTypes member and the links as
 * ExternalLinkList.
 */
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// The full description of one title. RequestabilityType is "etitle", "elink" or "physical".
    /// </summary>
    public class BibliographicDetailApiModel
    {
        public string Author { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Edition { get; set; }

        public string Isbn { get; set; }

        public string Series { get; set; }

        public int HoldsCount { get; set; }

        public int ItemCount { get; set; }

        /// <summary>
        /// Nullable, so an answer can leave availability unknown instead of false.
        /// </summary>
        public bool? Available { get; set; }

        public bool? Requestable { get; set; }

        public string RequestabilityType { get; set; }

        public List<ExternalLinkListApiModel> ExternalLinkList { get; set; }
    }
}
