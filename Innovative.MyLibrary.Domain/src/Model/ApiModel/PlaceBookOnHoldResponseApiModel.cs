/*
 * Physical-hold result: success and fee flags, an override token, and prompts carrying error
 * messages and codes.
 */
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class PlaceBookOnHoldResponseApiModel
    {
        public bool Success { get; set; }

        public bool FeeCharged { get; set; }

        public string OverrideToken { get; set; }

        public List<ErrorWithMessageAndCode> Prompts { get; set; }
    }
}
