/*
 * Turns the server's list of errors into one exception and keeps the list for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The server answered with a list of errors.
    /// </summary>
    public class ApiArrayException : Exception
    {
        /// <summary>
        /// The message joins each entry as "Code: Message" with "; ", so codes A and B with texts x
        /// and y give "A: x; B: y". A null list throws here.
        /// </summary>
        public ApiArrayException(List<ApiExceptionModel> exceptions)
            : base(string.Join("; ", exceptions.Select(e => e.Code + ": " + e.Message)))
        {
            Exceptions = exceptions;
        }

        public List<ApiExceptionModel> Exceptions { get; }
    }
}
