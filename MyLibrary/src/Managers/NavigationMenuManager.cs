/*
 * Configures navigation menu rows from their view tag: the tag string selects a fixed
 * configuration of background color, label text and icon, which an extension method then applies
 * to the row's child views. Unknown tags get the default configuration, so the row becomes
 * transparent with empty text and its icon is left as it is.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;

using MyLibrary.Helpers;

namespace MyLibrary.Managers
{
    public static class NavigationMenuManager
    {
        /// <summary>
        /// Requires the view's Tag to be set and the view to contain a navListItemText TextView,
        /// since either one missing throws. Returns the same view so calls can be chained.
        /// </summary>
        public static T SetupNavItem<T>(this T view, Context context) where T : View
        {
            // ToString on the tag yields the key, so the tag may be any object whose string form
            // matches a case below.
            var itemName = view.Tag.ToString();

            var viewConfig = GetNavigationItemConfiguration(itemName, context);

            // Color holds a color resource id, resolved to a color value through ColorHelper;
            // items that set no color fall back to the transparent platform color.
            view.SetBackgroundColor(ColorHelper.GetColor(context, viewConfig.Color));

            view.FindViewById<TextView>(Resource.Id.navListItemText).Text = viewConfig.Text;

            // Zero means no drawable was chosen, so the current image is kept; the icon view is
            // optional here.
            if (viewConfig.Icon != 0)
            {
                view.FindViewById<ImageView>(Resource.Id.navListIconView)?.SetImageResource(viewConfig.Icon);
            }

            // A text icon replaces the image: the text view is shown with the string and the image
            // view is hidden. Only NotificationsMenuItem sets one, showing "0" in place of its
            // drawable. In this branch the row must contain navListIconView.
            if (!string.IsNullOrWhiteSpace(viewConfig.TextIcon))
            {
                var textIcon = view.FindViewById<TextView>(Resource.Id.navListIconText);
                if (textIcon != null)
                {
                    textIcon.Visibility = ViewStates.Visible;
                    textIcon.Text = viewConfig.TextIcon;
                }

                view.FindViewById<ImageView>(Resource.Id.navListIconView).Visibility = ViewStates.Gone;
            }

            return view;
        }

        /// <summary>
        /// Maps each known tag name to a fresh configuration built from string, color and drawable
        /// resources; tag strings must match the tags on the menu rows exactly, including case.
        /// </summary>
        private static NavigationItemConfiguration GetNavigationItemConfiguration(string itemName, Context context)
        {
            switch (itemName)
            {
                case "FindItem":
                    return new NavigationItemConfiguration
                    {
                        Color = Resource.Color.mainViewBlue,
                        Text = context.GetString(Resource.String.find_items_title),
                        Icon = Resource.Drawable.bookstack
                    };
                case "ScanBookItem":
                    return new NavigationItemConfiguration
                    {
                        Color = Resource.Color.mainViewOrange,
                        Text = context.GetString(Resource.String.scan_item_title),
                        Icon = Resource.Drawable.barcode_scan
                    };
                case "SearchCatalogMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Color = Resource.Color.mainViewGreen,
                        Text = context.GetString(Resource.String.search_catalog_title),
                        Icon = Resource.Drawable.database_search
                    };
                case "SocialMediaMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Color = Resource.Color.mainViewPink,
                        Text = context.GetString(Resource.String.social_media_title),
                        Icon = Resource.Drawable.social_media
                    };
                case "MyAccountMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Color = Resource.Color.MyAccountBlue,
                        Text = context.GetString(Resource.String.account_title_start),
                        Icon = Resource.Drawable.account_icon
                    };
                // This and the later items set no Color, so their rows get a transparent
                // background.
                case "ShowCardMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.show_card_menu_item),
                        Icon = Resource.Drawable.barcode_scan
                    };
                case "InfoMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.more_info),
                        Icon = Resource.Drawable.library_card
                    };
                case "NotificationsMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.notifications_title),
                        TextIcon = "0",
                        Icon = Resource.Drawable.library_card
                    };
                case "WebsiteMenuHeader":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.website_header),
                        Icon = Resource.Drawable.website
                    };
                case "WebsiteMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.library_website),
                        Icon = Resource.Drawable.redirect
                    };
                case "EventsMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.events),
                        Icon = Resource.Drawable.redirect
                    };
                case "HoursAndLocationsMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.hours_and_locations),
                        Icon = Resource.Drawable.redirect
                    };
                case "SwitchLibraryMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.switch_library_menu_title),
                        Icon = Resource.Drawable.compare
                    };
                // Its label is a literal string, not a localized resource.
                case "DeveloperOptionsMenuItem":
                    return new NavigationItemConfiguration
                    {
                        Text = "Developer options",
                        Icon = Resource.Drawable.settings,
                    };
                // Sign-in and sign-out rows set only text, leaving Icon at zero so no image is
                // applied.
                case "NavSignInItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.error_sign_in)
                    };
                case "NavSignOutItem":
                    return new NavigationItemConfiguration
                    {
                        Text = context.GetString(Resource.String.error_sign_out)
                    };
                default:
                    return new NavigationItemConfiguration { };
            }
        }
    }

    /// <summary>
    /// Carries resource ids and strings for one menu row. Defaults stand for unset: a zero Icon is
    /// skipped, an empty TextIcon keeps the image, and the color falls back to transparent.
    /// </summary>
    public class NavigationItemConfiguration
    {
        public int Icon { get; set; }
        public int Color { get; set; } = Android.Resource.Color.Transparent;
        public string Text { get; set; } = string.Empty;
        public string TextIcon { get; set; } = string.Empty;
    }
}
