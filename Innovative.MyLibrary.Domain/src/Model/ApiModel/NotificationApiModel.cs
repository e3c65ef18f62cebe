/*
 * A notification with a message code and text, plus a maintenance window whose JSON start and stop
 * dates fill the Utc properties.
 */
using Newtonsoft.Json;
using System;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class NotificationApiModel
    {
        public string MessageCode { get; set; }
        public string MessageText { get; set; }

        [JsonProperty("MaintStartDate")]
        public DateTime MaintStartDateUtc { get; set; }

        /// <summary>
        /// Converts on every read with ToLocalTime, which treats a value of Unspecified kind as
        /// UTC.
        /// </summary>
        public DateTime MaintStartDateLocal
        {
            get => MaintStartDateUtc.ToLocalTime();
        }

        [JsonProperty("MaintStopDate")]
        public DateTime MaintStopDateUtc { get; set; }


        public DateTime MaintStopDateLocal
        {
            get => MaintStopDateUtc.ToLocalTime();
        }
    }
}
