using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One hold of the patron: a physical hold from the server, an e-book hold from a vendor
    /// (IsEBook), or a hold just placed that the server does not list yet (IsEphemeral).
    /// </summary>
    public class Hold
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

        public string DeleteHref { get; set; }

        public string DeleteMethod { get; set; }

        /// <summary>
        /// The date the hold was placed, as text.
        /// </summary>
        public string HoldDate { get; set; }

        /// <summary>
        /// The date a frozen hold becomes active again, as text; empty when none is set.
        /// </summary>
        public string ActivationDate { get; set; }

        public bool Frozen { get; set; }

        public bool IsEBook { get; set; }

        public bool IsEphemeral { get; set; }

        public bool CanCancel { get; set; }

        public bool Modifiable { get; set; }

        public bool CanSuspendReactivate { get; set; }

        public bool CanChangePickupLocation { get; set; }

        public int Position { get; set; }

        public int Priority { get; set; }

        public int PriorityQueueLength { get; set; }

        public PickupLocationApiModel PickupLocation { get; set; }

        public StatusApiModel Status { get; set; }
    }
}
