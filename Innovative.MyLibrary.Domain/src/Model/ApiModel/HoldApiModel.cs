namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One physical hold of the patron. PlacedDate and ActivationDate are dates as text
    /// ("yyyy-MM-dd"); ActivationDate is empty unless the hold is frozen until a date.
    /// </summary>
    public class HoldApiModel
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

        public StatusApiModel Status { get; set; }

        public PickupLocationApiModel PickupLocation { get; set; }

        public string PlacedDate { get; set; }

        public bool Frozen { get; set; }

        public string ActivationDate { get; set; }

        public int Position { get; set; }

        public int Priority { get; set; }

        public int PriorityQueueLength { get; set; }

        public bool CanCancel { get; set; }

        public bool CanSuspendReactivate { get; set; }

        public bool CanChangePickupLocation { get; set; }

        public bool Modifiable { get; set; }
    }
}
