using System;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One e-title the patron has borrowed from a vendor. DeleteAction returns it early.
    /// </summary>
    public class EtitleCheckoutDetailApiModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        public DateTime DueDate { get; set; }

        public string VendorItemId { get; set; }

        public ActionLinkApiModel DeleteAction { get; set; }
    }
}
