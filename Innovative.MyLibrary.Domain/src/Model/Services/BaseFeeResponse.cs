using System.Collections.Generic;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Outcome of a hold or renewal that may cost a fee. When FeeCharged is set, Prompts say why and
    /// OverrideToken confirms the request on a second call.
    /// </summary>
    public class BaseFeeResponse
    {
        public bool IsSuccess { get; set; }

        public bool FeeCharged { get; set; }

        public string OverrideToken { get; set; }

        public List<ErrorWithMessageAndCode> Prompts { get; set; }
    }
}
