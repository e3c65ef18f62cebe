namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// The vendor part of an e-title: the vendor ("OVERDRIVE" or "_3M"), its id for the title, the
    /// hold and checkout actions and a sample link.
    /// </summary>
    public class EBibApiModel
    {
        public string VendorId { get; set; }

        public string VendorResourceId { get; set; }

        public ActionLinkApiModel HoldAction { get; set; }

        public ActionLinkApiModel CheckoutAction { get; set; }

        public string SampleLink { get; set; }
    }
}
