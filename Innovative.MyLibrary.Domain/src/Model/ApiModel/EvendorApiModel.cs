using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// The e-title checkouts and holds the patron has with one vendor.
    /// </summary>
    public class EvendorApiModel
    {
        public string Vendor { get; set; }

        public List<EtitleCheckoutDetailApiModel> EtitleCheckouts { get; set; }

        public List<EtitleHoldDetailApiModel> EtitleHolds { get; set; }
    }
}
