using System;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// A maintenance notice as the app shows it. IsNewOne marks a notice that starts later than any
    /// seen before.
    /// </summary>
    public class Notification
    {
        public int Type { get; set; }

        public bool IsNewOne { get; set; }

        public string MessageCode { get; set; }

        public string MessageText { get; set; }

        public DateTime MaintStartDateUtc { get; set; }

        public DateTime MaintStopDateUtc { get; set; }

        public DateTime MaintStartDateLocal { get; set; }

        public DateTime MaintStopDateLocal { get; set; }

        /// <summary>
        /// What tapping a tappable notice does.
        /// </summary>
        public Action Action { get; set; }
    }
}
