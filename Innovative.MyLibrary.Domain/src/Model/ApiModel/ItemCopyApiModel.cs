namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One physical copy of a title.
    /// </summary>
    public class ItemCopyApiModel
    {
        public string CallNumber { get; set; }

        public string LocationCode { get; set; }

        public string LocationDesc { get; set; }

        public ItemCopyStatusApiModel Status { get; set; }
    }
}
