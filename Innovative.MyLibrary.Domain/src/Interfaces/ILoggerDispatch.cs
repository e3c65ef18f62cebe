/*
 * Logger contract holding IDiagnosticSystem instances, each paired with a bool, plus methods for
 * logging messages and sending exceptions as plain, message, warning or error reports.
 */
using Innovative.MyLibrary.Domain.Interfaces.Logger;
using System;
using System.Collections.Generic;

namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface ILoggerDispatch
    {
        Dictionary<IDiagnosticSystem, bool> CrashDiagnosticSystems { get; set; }

        void LogMessage(string message);

        void LogMessage(LogLevels priority, LogMessageTags tag, string message);

        /// <summary>
        /// On every exception method, extraData is optional and defaults to null.
        /// </summary>
        void SendException(Exception ex, Dictionary<string, string> extraData = null);

        void SendExceptionAsMessage(Exception ex, Dictionary<string, string> extraData = null);

        void SendExceptionAsWarning(Exception ex, Dictionary<string, string> extraData = null);

        void SendExceptionAsError(Exception ex, Dictionary<string, string> extraData = null);

        void UpdateUserData();

        /// <summary>
        /// Returns a dictionary built from the given extra data and a caller method name.
        /// </summary>
        Dictionary<string, string> SetCallerMethodNameToExtraData(Dictionary<string, string> extraData, string callerMethodName);
    }
}
