using System.Threading;
using Xunit;

namespace MyLibrary.Jobs.Tests
{
    public class StartJobTests : JobTest
    {
        [Fact]
        public void LicenceComesFirstAndItsAcceptLeadsToTheLibrarySearch()
        {
            Assert.StartsWith("== LicenseAgreementActivity", Screen);
            Assert.Contains("== LibrarySearchActivity", Do("tap licenseAcceptButton"));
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
            Assert.True(Sessions() > sessions);
        }

        [Fact]
        public void AKeptSignInTheServerNoLongerKnowsLeadsBackToTheLibrarySearch()
        {
            SignIn();
            lock (Store)
            {
                Store.RefreshTokens.Clear();
                Store.AccessTokens.Clear();
            }

            Assert.StartsWith("== LibrarySearchActivity", Restart());
            Assert.DoesNotContain("!!", Screen);
            Do("type librarySearchEditText River", "item libraryListView 0");
            Assert.StartsWith("== LibrarySignInActivity", Screen);
        }
    }
}
