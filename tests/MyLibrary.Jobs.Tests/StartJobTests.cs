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
    }
}
