namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// One social media page of a library.
    /// </summary>
    public class SocialMediaLink
    {
        public string IconUrl { get; set; }

        public SocialMediaCategory SocialMediaCategory { get; set; }

        public string Url { get; set; }
    }
}
