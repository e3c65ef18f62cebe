/*
 * Drives the app through JobTest's Do, which runs device commands such as tap, type, item, wait,
 * offline and start and returns the resulting screen text. Tests assert on that text and on the
 * server's Store. ChooseLibrary and SignIn walk through the library list and the sign-in screen.
 * WaitFor returns the screen once a given text appears and is used for snackbars. Sessions is
 * expected to be 1 after a sign-in and 0 after a refused one. Every direct read or write of Store
 * here takes its lock.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace MyLibrary.Jobs.Tests
{
    /// <summary>Finding a library, the menu, signing in and out, and the developer options.</summary>
    public class AccessJobTests : JobTest
    {
        /// <summary>
        /// The seeded card, whose PIN 1234 signs in and whose account asks the secured-account
        /// question.
        /// </summary>
        private const string Card = "21234000000001";

        [Fact]
        public void TheLibraryListFiltersByNameAndChoosingOneOpensItsSignIn()
        {
            // The licence must be accepted first. The list shows no rows until a search is typed,
            // and "lake" narrows it to a single library.
            Do("tap licenseAcceptButton");
            Assert.Contains("libraryListView ListView (0 rows)", Screen);
            Do("type librarySearchEditText lake");
            Assert.Contains("(1 rows)", Screen);
            Assert.Contains("\"Lakeview", Screen);

            // Choosing row 0 of the filtered list opens that library's sign-in screen.
            Do("item libraryListView 0");
            Assert.StartsWith("== LibrarySignInActivity", Screen);
            Assert.Contains("barcodeTextView TextView \"Barcode\"", Screen);
        }

        [Fact]
        public void TheMenuOffersSignInUntilSignedInAndOpensTheScreens()
        {
            ChooseLibrary();
            // Skipping sign-in leaves the patron signed out, so the menu offers Sign in and hides
            // Sign out and Show card.
            Do("tap SkipButton", "tap LibraryMenuHomeButton");
            Assert.Contains("DrawerListItemSignIn", Screen);
            Assert.DoesNotContain("DrawerListItemSignOut", Screen);
            Assert.DoesNotContain("DrawerListItemShowCard", Screen);

            Do("tap DrawerListItemMyAccount");
            Assert.Contains("Sign in to see your account.", Screen);
            // My account shows the sign-in form while signed out. After the credentials and the
            // Yes answer, the app lands on My account instead of the dashboard.
            Do("type BarcodeEditText " + Card, "type PinEditText 1234", "tap SignInButton", "tap \"Yes\"");
            Assert.StartsWith("== MyAccountActivity", Screen);

            Do("tap LibraryMenuHomeButton");
            Assert.Contains("DrawerListItemSignOut", Screen);
            Assert.Contains("DrawerListItemShowCard", Screen);
            Assert.DoesNotContain("DrawerListItemSignIn", Screen);
            Assert.StartsWith("== InfoActivity", Do("tap DrawerListItemInfo"));
        }

        [Fact]
        public void TheScannedCardSignsIn()
        {
            ChooseLibrary();
            // The scanner needs the camera permission answered. Scan then supplies a Code 128
            // reading, which fills the barcode field.
            Do("tap BarcodeScannerButton", "wait 700", "tap \"Allow\"");
            Scan(ZXing.BarcodeFormat.CODE_128, Card);
            Assert.Contains($"BarcodeEditText EditText \"{Card}\"", Screen);

            Do("type PinEditText 1234", "tap SignInButton");
            // After the PIN is accepted, a secured account is told it is protected. Only tapping
            // Yes reaches the dashboard, leaving exactly one session.
            Assert.Contains("message \"Your account is protected by a PIN or password.\"", Screen);
            Assert.DoesNotContain("\"Yes\"", Screen);
            Assert.StartsWith("== LibraryDashboardActivity", Do("tap \"Yes\""));
            Assert.Equal(1, Sessions());
        }

        [Fact]
        public void AWrongPinIsRefusedWithTheServersMessage()
        {
            // A wrong PIN keeps the sign-in screen, shows the server's message in a snackbar and
            // opens no session.
            SignIn(pin: "9999");
            Assert.StartsWith("== LibrarySignInActivity", Screen);
            Assert.Contains("snackbar \"The card number or PIN is not correct.\"", WaitFor("is not correct."));
            Assert.Equal(0, Sessions());
        }

        [Fact]
        public void AnLdapLibrarySignsInByLdap()
        {
            // With ldap as the only method, the ordinary SignIn helper still reaches the
            // dashboard.
            OfferSignInMethods("ldap");
            SignIn();
            Assert.StartsWith("== LibraryDashboardActivity", Screen);
            Assert.Equal(1, Sessions());
        }

        [Fact]
        public void TheMethodLinkSwitchesBetweenLdapAndTheCard()
        {
            // With ldap listed first, the screen starts on the ldap prompt. Each tap on the change
            // link switches method and relabels both the field and the link.
            OfferSignInMethods("ldap", "native");
            ChooseLibrary();
            Assert.Contains("barcodeTextView TextView \"User name\"", Screen);
            Assert.Contains("AuthMethodChangeButton TextView \"Sign in with your library card instead\"", Screen);

            Do("tap AuthMethodChangeButton");
            Assert.Contains("barcodeTextView TextView \"Library card number\"", Screen);
            Assert.Contains("AuthMethodChangeButton TextView \"Sign in with your user name instead\"", Screen);
            Do("tap AuthMethodChangeButton");
            Assert.Contains("barcodeTextView TextView \"User name\"", Screen);
        }

        [Fact]
        public void SigningOutAsksAndItsYesSignsOut()
        {
            SignIn();
            Do("tap LibraryMenuHomeButton", "tap DrawerListItemSignOut");
            Assert.Contains("Do you want to sign out?", Screen);
            Assert.Contains("[No] [Yes]", Screen);

            Do("tap \"Yes\"");
            Assert.StartsWith("== LibraryDashboardActivity", Screen);
            Assert.Contains("snackbar \"You have signed out.\"", WaitFor("You have signed out."));
            Assert.Contains("DrawerListItemSignIn", Do("tap LibraryMenuHomeButton"));
        }

        [Fact]
        public void AnExpiredSessionIsRefreshedAndTheCallRetried()
        {
            SignIn();
            // Every session is set to have expired a minute ago, so the next account call meets an
            // expired token.
            lock (Store)
                foreach (var session in Store.AccessTokens.Values)
                    session.Expires = DateTime.UtcNow.AddMinutes(-1);

            // My account must still load the patron's name. Store must also then hold a session
            // for this card that has not expired, which shows the token was refreshed and the call
            // repeated.
            Do("tap LibraryMenuHomeButton", "tap DrawerListItemMyAccount");
            Assert.StartsWith("== MyAccountActivity", Screen);
            Assert.Contains("Ada", Screen);
            lock (Store)
                Assert.Contains(Store.AccessTokens.Values, s => s.Card == Card && s.Expires > DateTime.UtcNow);
        }

        [Fact]
        public void OfflineTheMenuRefusesWhatNeedsTheServer()
        {
            ChooseLibrary();
            // While offline, My account and Switch library both leave the user on the dashboard,
            // the first with a snackbar. Info still opens.
            Do("tap SkipButton", "offline", "tap LibraryMenuHomeButton", "tap DrawerListItemMyAccount");
            Assert.StartsWith("== LibraryDashboardActivity", Screen);
            Assert.Contains("snackbar \"There is no internet connection.\"", WaitFor("no internet connection"));
            Do("tap LibraryMenuHomeButton", "tap DrawerListItemSwitchLibrary");
            Assert.StartsWith("== LibraryDashboardActivity", Screen);
            Assert.StartsWith("== InfoActivity", Do("tap LibraryMenuHomeButton", "tap DrawerListItemInfo"));
        }

        [Fact]
        public void AnAccountThatIsNotSecuredSignsInWithoutThePinQuestion()
        {
            ChooseLibrary();
            // The second seeded card has an unsecured account, so sign-in goes straight to the
            // dashboard with no PIN question.
            Do("type BarcodeEditText 21234000000002", "type PinEditText 5678", "tap SignInButton");
            Assert.StartsWith("== LibraryDashboardActivity", Screen);
            Assert.DoesNotContain("protected by a PIN", Screen);
        }

        [Fact]
        public void DeveloperOptionsSwitchThePlatformAndStartOver()
        {
            SignIn();
            // The menu never shows the row; a developer starts the screen through the activity manager.
            Do("start DeveloperOptionsActivity");
            Assert.Contains("platform_nameTextView TextView \"This machine\"", Screen);

            // Choosing a platform and confirming restarts the app at the licence screen, even when
            // the platform chosen is the one already set.
            Do("tap platform_settings", "tap \"This machine\"", "tap \"OK\"");
            Assert.StartsWith("== LicenseAgreementActivity", Screen);
        }

        /// <summary>The library's sign-in methods become the given ones.</summary>
        private void OfferSignInMethods(params string[] methods)
        {
            // The lock is held while library 1's methods are replaced, as it is wherever Store is
            // touched.
            lock (Store)
            {
                var site = Store.Libraries.Single(l => l.Id == 1);
                // Each method gets its prompts: ldap gets User name and Password, and any other
                // method gets Library card number and PIN. The array keeps the order given, and
                // the first method is the one the sign-in screen starts with.
                site.AuthMethods = new JsonArray(methods.Select(m => (JsonNode)new JsonObject
                {
                    ["AuthMethod"] = m,
                    ["PatronIdPrompt"] = m == "ldap" ? "User name" : "Library card number",
                    ["PatronSecretPrompt"] = m == "ldap" ? "Password" : "PIN",
                    ["IsMethodAvailable"] = true
                }).ToArray());
            }
        }
    }
}
