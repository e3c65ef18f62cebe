/*
 * A social media link given by category and URL; IconUrl is an untyped object.
 */
namespace Innovative.MyLibrary.Domain.Model.ApiModel
{
    public class SocialMediaLinkApiModel
    {
        public object IconUrl { get; set; }

        public string SocialMediaCategory { get; set; }

        public string Url { get; set; }
    }
}
