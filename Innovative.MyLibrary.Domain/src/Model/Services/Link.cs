namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One web page of a library, such as "Website", "Events" or "Hours and Locations".
    /// </summary>
    public class Link
    {
        public string LinkCategory { get; set; }

        public string Url { get; set; }
    }
}
