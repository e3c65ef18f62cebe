using System;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Status of one copy: a status code, the server's text for it, and the due date of a copy on
    /// loan.
    /// </summary>
    public class ItemCopyStatus
    {
        public string Code { get; set; }

        public string Display { get; set; }

        public DateTime? DueDate { get; set; }
    }
}
