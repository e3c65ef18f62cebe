/*
 * Checks how the app starts: the licence comes first, the dashboard reacts to the server's minimum
 * version, and a kept sign-in survives a restart. Some tests change Store under a lock before
 * acting, to set up expired tokens or a refused refresh.
 */
using System.Threading;
using Xunit;

namespace MyLibrary.Jobs.Tests
{
    public class StartJobTests : JobTest
    {
        [Fact]
        public void LicenceComesFirstAndItsAcceptLeadsToTheLibrarySearch()
        {
            // Screen already holds the first screen, set by InitializeAsync when the device
            // started.
            Assert.StartsWith("== LicenseAgreementActivity", Screen);
            Assert.Contains("== LibrarySearchActivity", Do("tap licenseAcceptButton"));
        }

        [Fact]
        public void TheDashboardAsksForAnUpdateWhenTheServerNoLongerServesThisVersion()
        {
            lock (Store)
                Store.MinimumAppVersion = new System.Version(99, 0);
            ChooseLibrary();
            Assert.Contains("message \"A new version of the app is available. Please update it.\"", Do("tap SkipButton"));
        }

        [Fact]
        public void ASecondStartGoesStraightToTheDashboardAndRefreshesTheExpiredToken()
        {
            lock (Store)
                Store.TokenLifetimeSeconds = 1;
            Assert.StartsWith("== LibraryDashboardActivity", SignIn());
            var sessions = Sessions();
            Thread.Sleep(1500);
            lock (Store)
                Store.TokenLifetimeSeconds = 300;

            Assert.StartsWith("== LibraryDashboardActivity \"Riverside Public Library\"", Restart());
            Assert.Contains("DrawerListItemSignOut", Do("tap LibraryMenuHomeButton"));
            // A refresh leaves the server holding more sessions for the card than before.
            Assert.True(Sessions() > sessions);
        }

        [Fact]
        public void AKeptSignInTheServerNoLongerKnowsEndsSignedOut()
        {
            SignIn();
            lock (Store)
            {
                // Clearing both token sets makes the kept sign-in unknown to the server.
                Store.RefreshTokens.Clear();
                Store.AccessTokens.Clear();
            }

            // The start's calls race for the refused refresh: the one that meets it falls back to the library search, a
            // later one goes on as a guest.
            Restart();
            // Whichever way the race ends, the screen must not contain "!!".
            Assert.DoesNotContain("!!", Screen);
            if (Screen.StartsWith("== LibrarySearchActivity"))
                Assert.StartsWith("== LibrarySignInActivity", Do("type librarySearchEditText River", "item libraryListView 0"));
            else
                Assert.Contains("DrawerListItemSignIn", Do("tap LibraryMenuHomeButton"));
            // No session for the card is left on the server after the refused refresh.
            Assert.Equal(0, Sessions());
        }
    }
}
