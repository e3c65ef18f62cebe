namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One physical copy of a title: where it stands and its status.
    /// </summary>
    public class ItemCopy
    {
        public string CallNumber { get; set; }

        public string LocationCode { get; set; }

        public string LocationDesc { get; set; }

        public ItemCopyStatus Status { get; set; }
    }
}
