namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// A link from a title to an outside resource, with its note.
    /// </summary>
    public class ExternalLinkList
    {
        public string PublicNote { get; set; }

        public string Uri { get; set; }
    }
}
