/*
 * Logs analytics events by id, with no parameter, one named value, or a parameter dictionary.
 */
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface IAnalyticsServer
    {
        void LogEvent(string eventId);

        void LogEvent(string eventId, string value, string paramName);

        void LogEvent(string eventId, IDictionary<string, string> parameters);
    }
}
