using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One catalogue title in a list of results. IsCheckedOut and IsOnHold are set by the services
    /// from the patron's stored checkouts and holds.
    /// </summary>
    public class BibliographicRecord
    {
        public int RecordNumber { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        public string PubInfo { get; set; }

        public string PubYear { get; set; }

        public string MaterialTypeCode { get; set; }

        public string MaterialSubCategory { get; set; }

        /// <summary>
        /// "Book", "eBook" or "Audio".
        /// </summary>
        public string MaterialCategory { get; set; }

        /// <summary>
        /// The vendor part of an e-book or e-audio title; null for other titles.
        /// </summary>
        public EBibApiModel EBib { get; set; }

        public bool? Requestable { get; set; }

        public bool? Available { get; set; }

        public RequestabilityTypes RequestabilityType { get; set; }

        public bool IsCheckedOut { get; set; }

        public bool IsOnHold { get; set; }
    }
}
