/*
 * Exposes the name an implementer reports as its analytics screen.
 */
namespace Innovative.MyLibrary.Domain.Interfaces
{
    public interface IAnalyticsScreen
    {
         string GetAnalyticsScreenName();
    }
}
