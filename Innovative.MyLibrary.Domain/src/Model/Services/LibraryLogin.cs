using System;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// The tokens of a patron signed in at one library, kept so that switching back to that library
    /// restores the sign-in.
    /// </summary>
    public class LibraryLogin
    {
        public Token Token { get; set; }

        public int LibraryId { get; set; }

        public DateTime TokenExpireDate { get; set; }
    }
}
