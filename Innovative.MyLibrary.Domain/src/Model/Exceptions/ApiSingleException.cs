using System;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The server answered with one error: its code (such as "invalid_grant") and description.
    /// </summary>
    public class ApiSingleException : Exception
    {
        public ApiSingleException(string error, string errorDescription) : base(error + ": " + errorDescription)
        {
            DataModel = new ApiExceptionModel { Code = error, Message = errorDescription };
        }

        public ApiExceptionModel DataModel { get; }
    }
}
