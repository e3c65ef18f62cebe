/*
 * ILogger adds message logging to IDiagnosticSystem. LogLevels and LogMessageTags classify
 * messages, and Debug and InformationalTag are their zero defaults.
 */
namespace Innovative.MyLibrary.Domain.Interfaces.Logger
{
    public interface ILogger : IDiagnosticSystem
    {
        void LogMessage(LogLevels priority, LogMessageTags tag, string message);

        void LogMessage(string message);
    }

    public enum LogLevels
    {
		Debug,
		Error,
		Info,
		Warn,
		Exception
    }

    public enum LogMessageTags
    {
        InformationalTag,
        WarningTag,
        ErrorTag,
        ExceptionTag,
        Exception,
        Message,
        Warning,
        Error
    }
}
