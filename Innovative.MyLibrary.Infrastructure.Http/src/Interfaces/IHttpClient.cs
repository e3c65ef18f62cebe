using System.Net.Http;

namespace Innovative.MyLibrary.Infrastructure.Http.Interfaces
{
    /// <summary>
    /// Supplies HttpClient instances to repositories. Authenticated calls need a user token set
    /// beforehand, or the server responds 401.
    /// </summary>
    public interface IHttpClient
    {
        /// <summary>
        /// Gets the unauthenticated HTTP client.
        /// </summary>
        /// <returns>HttpClient.</returns>
        HttpClient GetHttpClient();

        /// <summary>
        /// Gets the authenticated HTTP client.
        /// </summary>
        /// <returns>HttpClient.</returns>
        HttpClient GetAuthHttpClient();

        /// <summary>
        /// Resets the base adress.
        /// </summary>
        void ResetBaseAdress();
    }
}
