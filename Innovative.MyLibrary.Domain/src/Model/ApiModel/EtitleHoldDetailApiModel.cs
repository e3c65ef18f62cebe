using System;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One e-title hold the patron has with a vendor. DeleteAction cancels it.
    /// </summary>
    public class EtitleHoldDetailApiModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        public int Position { get; set; }

        public string VendorItemId { get; set; }

        public DateTime PlacedDate { get; set; }

        public ActionLinkApiModel DeleteAction { get; set; }
    }
}
