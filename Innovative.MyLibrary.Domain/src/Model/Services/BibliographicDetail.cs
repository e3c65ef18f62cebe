/*
 * Holds one title's full description for the app. It has the same fields as
 * BibliographicDetailApiModel, but RequestabilityType is an enum member and the links are
 * ExternalLinkList.
 */
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// The full description of one catalogue title.
    /// </summary>
    public class BibliographicDetail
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
        /// Nullable, so an unknown value stays apart from false.
        /// </summary>
        public bool? Available { get; set; }

        public bool? Requestable { get; set; }

        public RequestabilityTypes RequestabilityType { get; set; }

        public List<ExternalLinkList> ExternalLinkList { get; set; }
    }
}
