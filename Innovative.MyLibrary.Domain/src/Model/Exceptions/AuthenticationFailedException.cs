using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The server refused the access token (HTTP 401); the services then refresh the tokens and try
    /// again.
    /// </summary>
    public class AuthenticationFailedException : Exception
    {
        public AuthenticationFailedException(string message) : base(message)
        {
        }
    }
}
