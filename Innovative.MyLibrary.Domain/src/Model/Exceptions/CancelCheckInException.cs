using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// Returning an e-book failed. Code picks the message, such as "checkin_notfound".
    /// </summary>
    public class CancelCheckInException : Exception
    {
        public CancelCheckInException(string code) : base(code)
        {
            Code = code;
        }

        public string Code { get; }
    }
}
