/*
 * Renewal result with the same four fields as PlaceBookOnHoldResponseApiModel: success, fee
 * charged, override token and prompts.
 */
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class RenewCheckoutResponseApiModel
    {
        public bool Success { get; set; }

        public bool FeeCharged { get; set; }

        public string OverrideToken { get; set; }

        public List<ErrorWithMessageAndCode> Prompts { get; set; }
    }
}
