using System;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// Body sent to freeze or unfreeze a hold, with the date the hold becomes active again.
    /// </summary>
    public class FreezeModel
    {
        [JsonProperty("freeze")]
        public bool Freeze { get; set; }

        [JsonProperty("activationDate")]
        [JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd")]
        public DateTime? ActivationDate { get; set; }
    }
}
