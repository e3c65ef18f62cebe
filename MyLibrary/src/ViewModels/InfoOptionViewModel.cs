/*
 * Holds one info option: its display name and value, the activity type it opens, an analytics flag
 * and extra activity data, which starts empty rather than null.
 */
namespace MyLibrary.ViewModels
{
    using System;
    using System.Collections.Generic;

    public class InfoOptionViewModel : MobileServicesBaseViewModel
    {
        public InfoOptionViewModel()
        {
            this.ActivityData = new Dictionary<string, string>();
        }

        public string Name { get; set; }

        public string Value { get; set; }

        public Type ActivityType { get; set; }

        public bool ShouldSendAnalytics { get; set; }

        public IDictionary<string, string> ActivityData { get; set; }
    }
}
