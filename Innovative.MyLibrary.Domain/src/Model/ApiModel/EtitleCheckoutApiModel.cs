using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// The patron's e-title checkouts and holds, one entry per vendor. Evendors starts empty, so a
    /// body without it still gives a list.
    /// </summary>
    public class EtitleCheckoutApiModel
    {
        public List<EvendorApiModel> Evendors { get; set; } = new List<EvendorApiModel>();
    }
}
