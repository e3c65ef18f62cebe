using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The sign-in service refused the refresh token; the patron must sign in again.
    /// </summary>
    public class TokenExpiredException : Exception
    {
        public TokenExpiredException(string error, string description) : base(error + ": " + description)
        {
        }
    }
}
