namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One title in a search answer. Text fields may hold the literal text "null".
    /// RequestabilityType names a RequestabilityTypes member, such as "physical".
    /// </summary>
    public class BibliographicRecordApiModel
    {
        public int RecordNumber { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        public string PubInfo { get; set; }

        public string PubYear { get; set; }

        public string MaterialTypeCode { get; set; }

        public string MaterialSubCategory { get; set; }

        public string MaterialCategory { get; set; }

        public EBibApiModel EBib { get; set; }

        public bool? Requestable { get; set; }

        public bool? Available { get; set; }

        public string RequestabilityType { get; set; }
    }
}
