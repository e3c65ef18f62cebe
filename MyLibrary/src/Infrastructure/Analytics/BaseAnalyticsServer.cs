using System.Collections.Generic;
using System.Linq;
using Innovative.MyLibrary.Domain.Interfaces;

namespace MyLibrary.Infrastructure.Analytics
{
    /// <summary>
    /// Brings every event to the parameter-set form the concrete server sends, and keeps ids and
    /// values within what the analytics service takes: ids of letters, digits and underscores, up
    /// to 40 characters; values up to 100 characters.
    /// </summary>
    public abstract class BaseAnalyticsServer : IAnalyticsServer
    {
        private const int MaxEventIdLength = 40;
        private const int MaxParameterValueLength = 100;

        public void LogEvent(string eventId)
        {
            LogEvent(eventId, (IDictionary<string, string>)null);
        }

        public void LogEvent(string eventId, string value, string paramName)
        {
            LogEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public abstract void LogEvent(string eventId, IDictionary<string, string> parameters);

        protected string FixEventId(string eventId)
        {
            var fixedId = new string((eventId ?? string.Empty).Select(c => char.IsLetterOrDigit(c) && c < 128 ? c : '_').ToArray());
            return fixedId.Length > MaxEventIdLength ? fixedId.Substring(0, MaxEventIdLength) : fixedId;
        }

        protected string FixParameterValue(string value)
        {
            value = value ?? string.Empty;
            return value.Length > MaxParameterValueLength ? value.Substring(0, MaxParameterValueLength) : value;
        }
    }
}
