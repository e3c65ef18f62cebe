/*
 * Carries one borrowed physical item as the server lists it. Checkout has these fields and adds
 * the vendor and e-book ones.
 */
using System;

namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One physical item the patron has borrowed.
    /// </summary>
    public class CheckoutApiModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Isbn { get; set; }

        /// <summary>
        /// A full DateTime, unlike the text dates in HoldApiModel.
        /// </summary>
        public DateTime DueDate { get; set; }

        public string Record { get; set; }

        public string RecordType { get; set; }

        public string ParentRecord { get; set; }

        public string ParentRecordType { get; set; }

        public string MaterialTypeCode { get; set; }

        public bool CanBeReturned { get; set; }
    }
}
