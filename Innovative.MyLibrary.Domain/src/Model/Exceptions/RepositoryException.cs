using System;

namespace Innovative.MyLibrary.Domain.Model.Exceptions
{
    /// <summary>
    /// A server answer that none of the known shapes fits.
    /// </summary>
    public class RepositoryException : Exception
    {
        public RepositoryException(string message) : base(message)
        {
        }
    }
}
