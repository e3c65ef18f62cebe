using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// The action needs a signed-in patron, and there is none (or the sign-in has expired).
    /// </summary>
    public class RequiresLoginException : Exception
    {
        public RequiresLoginException() : base("The patron must sign in.")
        {
        }
    }
}
