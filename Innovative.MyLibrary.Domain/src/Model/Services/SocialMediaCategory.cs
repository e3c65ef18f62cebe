/*
 * Lists social media categories; Custom comes first, so it is the zero value and the default for
 * an unset field.
 */
namespace Innovative.MyLibrary.Domain.Model.Services
{
    public enum SocialMediaCategory
    {
        Custom,
        Facebook,
        Flickr,
        Foursquare,
        GooglePlus,
        Instagram,
        LinkedIn,
        Pinterest,
        Tumblr,
        Twitter,
        Vimeo,
        Vine,
        YouTube
    }
}
