using System;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One item the patron has borrowed: a physical item (Record set) or an e-book (IsEBook, with the
    /// vendor's item id and name).
    /// </summary>
    public class Checkout
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        public string Record { get; set; }

        public string RecordType { get; set; }

        public string ParentRecord { get; set; }

        public string ParentRecordType { get; set; }

        public string MaterialTypeCode { get; set; }

        public string VendorItemId { get; set; }

        public string VendorName { get; set; }

        public DateTime DueDate { get; set; }

        public bool IsEBook { get; set; }

        public bool CanBeReturned { get; set; }
    }
}
