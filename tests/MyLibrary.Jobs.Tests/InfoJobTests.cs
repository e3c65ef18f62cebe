/*
 * Drives the side menu's information items for a patron who skipped sign-in at Riverside. Each
 * test checks which screen, web page address or outside intent a tap leads to. FromTheMenu and
 * Page keep the steps short: the first reaches a menu item, the second builds the line a web page
 * screen shows for one of the local server's pages.
 */
using Xunit;

namespace MyLibrary.Jobs.Tests
{
    /// <summary>The library's information jobs from the side menu (info, social media, its web pages), signed out at Riverside.</summary>
    public class InfoJobTests : JobTest
    {
        /// <summary>Chooses Riverside, skips signing in and opens the menu item.</summary>
        private string FromTheMenu(string item)
        {
            ChooseLibrary();
            // SkipButton goes on without signing in, so every item is reached as a guest.
            return Do("tap SkipButton", "tap LibraryMenuHomeButton", "tap " + item);
        }

        /// <summary>
        /// BaseUrl comes from the test's own server, so page addresses can be checked with no fixed
        /// port.
        /// </summary>
        private string Page(string name) => $"url {Host.Server.BaseUrl}pages/{name}";

        [Fact]
        public void InfoLeadsToTheFaqWithTheLibrarysContactsTheLicencesTheVersionAndHelp()
        {
            Assert.Contains("versionTextView TextView \"1.0.0 (1)\"", FromTheMenu("DrawerListItemInfo"));

            var faq = Do("item info_options_list_view 0");
            Assert.Contains("faq_phone_button TextView \"555-0100\"", faq);
            Assert.Contains("faq_email_button TextView \"desk@riverside.example.org\"", faq);
            // Expanding FAQ group 4 shows its answer text.
            Assert.Contains("lblListItem TextView \"Open My account, then Checkouts", Do("item lvExp 4"));
            Assert.Contains("-- intent phone 555-0100", Do("tap faq_phone_button"));
            // Back returns from the phone intent to the FAQ, so the email button can be tapped
            // next.
            Assert.Contains("-- intent e-mail desk@riverside.example.org", Do("back", "tap faq_email_button"));

            // Two backs leave the email intent and then the FAQ, returning to the info options.
            Assert.StartsWith("== InfoLicensesActivity", Do("back", "back", "item info_options_list_view 1"));
            Assert.StartsWith("== WebPageActivity \"Help\"", Do("back", "item info_options_list_view 3"));
        }

        [Fact]
        public void SocialMediaOpensEachLinkInAWebPage()
        {
            Assert.Contains("text_view_social_media_link TextView \"Twitter\"", FromTheMenu("DrawerListItemSocialMedia"));

            // Social link row 1 is Twitter, which opens inside the app's own web page screen.
            var page = Do("item socialmed_recyclerview 1");
            Assert.StartsWith("== WebPageActivity \"Twitter\"", page);
            Assert.Contains(Page("riverside-twitter"), page);
        }

        [Fact]
        public void TheMenuOpensTheWebsiteEventsHoursAndTheCatalogue()
        {
            // DrawerWebsiteHeader expands a group. It must be expanded again after each page,
            // because the menu is reopened from scratch.
            FromTheMenu("DrawerWebsiteHeader");
            Assert.Contains(Page("riverside"), Do("tap DrawerListItemWebsite"));
            Assert.Contains(Page("riverside-events"), Do("tap LibraryMenuHomeButton", "tap DrawerWebsiteHeader", "tap DrawerListItemEvents"));
            Assert.Contains(Page("riverside-hours"), Do("tap LibraryMenuHomeButton", "tap DrawerWebsiteHeader", "tap DrawerListItemHoursAndLocations"));

            var catalogue = Do("tap LibraryMenuHomeButton", "tap DrawerListItemSearchTheLibrary");
            // The catalogue item opens an outside browser instead of WebPageActivity.
            Assert.Contains($"-- intent browser {Host.Server.BaseUrl}pages/riverside-catalogue", catalogue);
        }

        [Fact]
        public void OfflineSocialMediaSaysSoWhileInfoStillOpens()
        {
            ChooseLibrary();
            // Going offline after the sign-in screen leaves only the menu to reach.
            Do("tap SkipButton", "offline");

            var social = Do("tap LibraryMenuHomeButton", "tap DrawerListItemSocialMedia");
            // The social media list is empty offline and a snackbar explains why.
            Assert.Contains("socialmed_recyclerview RecyclerView (0 rows)", social);
            Assert.Contains("snackbar \"There is no internet connection.\"", WaitFor("no internet connection"));

            // Info and its FAQ contacts still open while offline.
            Assert.Contains("faq_phone_button TextView \"555-0100\"", Do("tap LibraryMenuHomeButton", "tap DrawerListItemInfo", "item info_options_list_view 0"));
        }
    }
}
