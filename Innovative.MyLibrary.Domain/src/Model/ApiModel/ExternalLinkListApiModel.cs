namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// A link from a title to an outside resource. PublicNote may carry HTML image tags.
    /// </summary>
    public class ExternalLinkListApiModel
    {
        public string PublicNote { get; set; }

        public string Uri { get; set; }
    }
}
