namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    /// <summary>
    /// One web page of a library and its category.
    /// </summary>
    public class LinkApiModel
    {
        public string LinkCategory { get; set; }

        public string Url { get; set; }
    }
}
