/*
 * Sends one analytics event carrying a single named parameter value.
 */
namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface ISendAnalytics
    {
        void SendAnalytics(string eventName, string parameterValue, string parameterName);
    }
}
