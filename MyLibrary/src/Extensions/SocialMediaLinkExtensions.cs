using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Extensions
{
    public static class SocialMediaLinkExtensions
    {
        /// <summary>
        /// The network's name; a custom link shows its address.
        /// </summary>
        public static string GetDisplayValue(this SocialMediaLink link)
        {
            return link.SocialMediaCategory == SocialMediaCategory.Custom ? link.Url : link.SocialMediaCategory.ToString();
        }

        /// <summary>
        /// The app ships one social media icon, used for every network.
        /// </summary>
        public static int GetIconResourceId(this SocialMediaLink link)
        {
            return Resource.Drawable.social_media;
        }
    }
}
