namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// A vendor action on an e-title (hold, checkout, return): the link and HTTP method that do it.
    /// </summary>
    public class ActionLinkApiModel
    {
        public string Href { get; set; }

        public string Method { get; set; }
    }
}
