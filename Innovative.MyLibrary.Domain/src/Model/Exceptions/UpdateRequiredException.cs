using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The server says this version of the app is too old (HTTP 426).
    /// </summary>
    public class UpdateRequiredException : Exception
    {
        public UpdateRequiredException()
        {
        }

        public UpdateRequiredException(string message, string code) : base(message)
        {
            ErrorDescription = message;
            Code = code;
        }

        public string ErrorDescription { get; }

        public string Code { get; }
    }
}
