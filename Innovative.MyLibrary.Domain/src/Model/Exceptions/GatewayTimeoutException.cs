using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The server's gateway timed out (HTTP 504).
    /// </summary>
    public class GatewayTimeoutException : Exception
    {
        public GatewayTimeoutException() : base("The server did not answer in time.")
        {
        }
    }
}
