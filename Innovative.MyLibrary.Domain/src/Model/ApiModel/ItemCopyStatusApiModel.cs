using System;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// Status of one copy: code, the server's text, and the due date of a copy on loan.
    /// </summary>
    public class ItemCopyStatusApiModel
    {
        public string Code { get; set; }

        public string Display { get; set; }

        public DateTime? DueDate { get; set; }
    }
}
