/*
 * Drives the catalogue screens through the device console, the way a patron would, and checks both
 * the screen text and the server's Store. Most tests sign in first, then reach a screen through
 * the private helpers: Menu opens a side-menu item, Search and Details run a keyword search, and
 * FindIsbn types an ISBN on the camera's manual entry screen. Each helper returns the screen its
 * last command left, so later calls carry on from there. Effects such as holds, fines and loans
 * are checked by reading Store under a lock, because the running server shares it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using ZXing;

namespace MyLibrary.Jobs.Tests
{
    /// <summary>The catalogue's jobs: keyword search, ISBN scan, title details, holds and e-book loans.</summary>
    public class CatalogueJobTests : JobTest
    {
        /// <summary>
        /// Same card that JobTest.SignIn uses by default, so Store checks can pick out the
        /// signed-in patron's holds, fines and loans.
        /// </summary>
        private const string Card = "21234000000001";

        [Fact]
        public void KeywordSearchShowsEveryMatchPageByPageAndFiltersByFormat()
        {
            SignedIn();
            // "i" matches 26 titles: a first page of 25, then "show more" (the footer row) fetches the 26th.
            var screen = Search("i");
            // The header counts all 26 matches, not only the 25 on the first page.
            Assert.Contains("== KeywordSearchActivity \"Search results (26)\"", screen);
            // One findResultMainTitle per row, so 26 means the footer row loaded the 26th match on
            // top of the first 25.
            Assert.Equal(26, Regex.Matches(screen, "findResultMainTitle").Count);
            Assert.Contains("\"The Call of the Wild\"", screen);

            // The keyword "e" is submitted before the format filter is chosen, so picking filter
            // row 4 must rerun the search.
            screen = Do("type keywordSearchEditText e", "ime keywordSearchEditText", "tap keywordSearchHeader", "item keywordSearchFilterListView 4");
            Assert.Contains("keywordSearchFilterGroup TextView \"eAudio\"", screen);
            Assert.Contains("keywordSearchTotalCount TextView \"2 results\"", screen);
            // Each eAudio row's format line starts with "eAudio | ", so two matches means exactly
            // the two results are listed.
            Assert.Equal(2, Regex.Matches(screen, "eAudio \\| ").Count);

            // Here the Video filter, row 3, is picked before "austen" is submitted. The empty
            // result then names the filter that caused it.
            screen = Do("tap keywordSearchHeader", "item keywordSearchFilterListView 3", "type keywordSearchEditText austen", "ime keywordSearchEditText");
            Assert.Contains("couldNotFindTextView TextView \"Nothing was found for austen.\"", screen);
            Assert.Contains("trySelectOtherFormat TextView \"No match in Video. Try another format.\"", screen);
        }

        [Fact]
        public void ScanningAnIsbnByCameraOrTypingItFindsTheTitleAndAnInvalidOneIsRefused()
        {
            OpenCamera();
            // A 13-digit ISBN barcode goes straight from the camera to the results screen.
            var screen = Scan(BarcodeFormat.EAN_13, "9781900100182");
            Assert.Contains("== BibResultsActivity \"MyLibrary\"", screen);
            Assert.Contains("bibNameTextView TextView \"Middlemarch\"", screen);
            Assert.Contains("textView_bib_title TextView \"Middlemarch\"", screen);

            Menu("DrawerListItemScanABook");
            // This ISBN differs from the one searched next only in its last digit, and Search
            // stays disabled for it.
            Assert.Contains("SearchButton Button [Search] disabled", Do("tap barcodeEntryButton", "type IsbnEditText 9781900100015"));
            // The hyphenated form is accepted and searched.
            screen = Do("type IsbnEditText 978-1900100014", "tap SearchButton");
            Assert.Contains("bibAuthorTextView TextView \"Austen, Jane\"", screen);
            // Three result rows carry the same title, and only one of them is left under the
            // E-BOOKS tab.
            Assert.Equal(3, Regex.Matches(screen, "textView_bib_title TextView \"Pride and Prejudice\"").Count);
            Assert.Single(Regex.Matches(Do("tap \"E-BOOKS\""), "textView_bib_title"));
        }

        [Fact]
        public void AProductCodeIsNotSearchedAndTheCameraScansAgain()
        {
            OpenCamera();
            // A 12-digit UPC-A product code is answered with a message instead of a search.
            Assert.Contains("This is a product code (UPC)", Scan(BarcodeFormat.UPC_A, "036000291452"));
            Assert.Contains("-- camera scanning", Do("tap \"Scan another\""));
            // After "Scan another" the camera scans again, shown by a valid ISBN now reaching the
            // results.
            Assert.Contains("== BibResultsActivity", Scan(BarcodeFormat.EAN_13, "9781900100014"));
        }

        [Fact]
        public void DetailsListAPrintedTitlesCopiesAndAnEbooksLinks()
        {
            SignedIn();
            // Result row 0 for this ISBN is a printed title, so its details list copies with
            // status, branch and call number.
            var screen = FindIsbn("9781900100014", "item bookResultsListView 0");
            Assert.Contains("bibHoldsTextView TextView \"0 holds on 3 copies\"", screen);
            Assert.Contains("Status TextView \"Checked out, Due ", screen);
            Assert.Contains("Location TextView \"Riverside East Branch\"", screen);
            // One call number per copy, matching the "3 copies" counted in the holds line.
            Assert.Equal(3, Regex.Matches(screen, "CallNumber TextView \"FIC AUS\"").Count);
            Assert.DoesNotContain("No copies to show.", screen);

            // Row 1 of the same results is an e-book. It shows a vendor logo instead of a copies
            // title bar.
            screen = Do("back", "item bookResultsListView 1");
            Assert.Contains("eVendorLogoImageView ImageViewAsync image @drawable/logo_overdrive", screen);
            Assert.DoesNotContain("copiesTitleBar", screen);
            // Tapping the e-book's link row opens the local server's page for the e-title in an
            // outside browser.
            Assert.Matches("-- intent browser http://127\\.0\\.0\\.1:\\d+/pages/etitle-1026", Do("item bibCopiesList 0"));
        }

        [Fact]
        public void AHoldIsPlacedAtTheChosenPickupAfterItsFeeIsConfirmed()
        {
            SignedIn();
            FindIsbn("9781900100182", "item bookResultsListView 0");
            // The test patron starts with no default pickup branch, so placing a hold first asks
            // for one.
            Assert.Contains("You have no default pickup location.", Do("tap placeHoldButton"));
            Assert.Contains("lvLocations ListView (3 rows)", Do("tap \"Choose a location\""));
            // Location row 1 is the East branch, stored as "reast". Choosing it raises the fee
            // confirmation.
            var screen = Do("item lvLocations 1");
            Assert.Contains("title \"This hold costs $1.00 \"", screen);
            // No hold exists for record 1018 while the fee dialog is still open, so nothing is
            // placed before OK.
            lock (Store)
                Assert.DoesNotContain(Store.Holds, h => h.Record == 1018);

            screen = Do("tap \"OK\"");
            Assert.Contains("availabilityTextView TextView \"On hold for you\"", screen);
            Assert.Contains("placeHoldButton Button [Place hold] disabled", screen);
            lock (Store)
            {
                // After OK, the hold carries the chosen branch and a $1.00 fine for the same
                // record is charged.
                Assert.Single(Store.Holds, h => h.Card == Card && h.Record == 1018 && h.PickupLocation == "reast");
                Assert.Single(Store.Fines, f => f.Card == Card && f.Record == 1018 && f.TotalAmount == 1.00m);
            }

            // With the chosen branch now the default, the next hold only asks to confirm it.
            screen = FindIsbn("9781900100021", "item bookResultsListView 0", "tap placeHoldButton");
            // Record 1002 is asked only to confirm the branch, which proves the earlier choice was
            // kept.
            Assert.Contains("message \"Pickup location: Riverside East Branch\"", screen);
            Do("tap \"OK\"");
            lock (Store)
                Assert.Single(Store.Holds, h => h.Card == Card && h.Record == 1002 && h.PickupLocation == "reast");
        }

        [Fact]
        public void AnEbookHoldIsPlacedWithTheProfilesEmail()
        {
            SignedIn();
            // Opening the e-book's hold form shows the profile's email already filled in.
            Assert.Contains("EditText \"ada.reader@example.org\"", Do(Details("sense", "tap placeHoldButton", "tap \"OK\"")));
            // The second OK submits the form and places the e-title hold for record 1028.
            var screen = Do("tap \"OK\"");
            lock (Store)
                Assert.Single(Store.ETitleHolds, h => h.Card == Card && h.Record == 1028);
            AssertShownOnDetailsAndResults(screen, "On hold for you");
        }

        [Fact]
        public void AnEbookIsBorrowedAfterTheConfirm()
        {
            SignedIn();
            // Borrowing asks for confirmation before any loan is made.
            Assert.Contains("title \"Check out this e-book?\"", Do(Details("monte", "tap checkoutButton")));
            var screen = Do("tap \"OK\"");
            // Once borrowed, the checkout button is disabled so the same e-book can't be borrowed
            // twice.
            Assert.Contains("checkoutButton Button [Check out] disabled", screen);
            lock (Store)
                Assert.Single(Store.ETitleCheckouts, l => l.Card == Card && l.Record == 1029);
            AssertShownOnDetailsAndResults(screen, "Checked out to you");
        }

        [Fact]
        public void OfflineTheSearchAndScanScreensSaySoAndKeepWhatTheyShow()
        {
            SignedIn();
            // "austen" gives 6 results online, and these must survive the failed offline search.
            Search("austen");
            Do("offline", "ime keywordSearchEditText");
            // WaitFor is needed because the snackbar may appear only after ones queued before it.
            var screen = WaitFor("Unable to search.");
            Assert.Contains("-- snackbar \"Unable to search. Check your internet connection and try again.\"", screen);
            Assert.Contains("keywordSearchTotalCount TextView \"6 results\"", screen);
            // Offline, tapping a result leaves the list open instead of opening details.
            Assert.Contains("== KeywordSearchActivity", Do("item keywordSearchResultsListView 0"));

            // The camera asks for permission about 700 ms after it opens the first time, so the
            // test waits before tapping Allow.
            Do("back", "tap scan_button_wrapper", "wait 700", "tap \"Allow\"");
            screen = Scan(BarcodeFormat.EAN_13, "9781900100182");
            // A scan that can't be looked up offline says so, and Continue returns to the search
            // screen.
            Assert.Contains("message \"There is no internet connection, so the title cannot be looked up.\"", screen);
            Assert.Contains("== FindActivity", Do("tap \"Continue\""));
            // Manual entry closes at once offline, so the camera stays.
            Assert.StartsWith("== ScanBookCameraActivity", Do("tap scan_button_wrapper", "tap barcodeEntryButton"));
        }

        [Fact]
        public void AnEmptySearchShowsTheServersErrorAndALoanTheVendorRefusesIsNoSuccess()
        {
            SignedIn();
            Search("austen");
            // "type" with no text empties the field. Submitting it sends an empty search, which
            // the server rejects.
            Do("type keywordSearchEditText", "ime keywordSearchEditText");
            Assert.Contains("-- snackbar \"Some of the information entered is not valid.\"", WaitFor("is not valid."));

            // Both licences of the e-book go to other readers while its details are open.
            Do(Details("monte"));
            lock (Store)
                Store.ETitleCheckouts.AddRange(new[] { "22345000000001", "x" }.Select(card => new LibraryServer.Loan { Card = card, Record = 1029 }));
            // The app still shows the e-book as available, so it tries to borrow and the server
            // refuses.
            var screen = Do("tap checkoutButton", "tap \"OK\"");
            Assert.Contains("availabilityTextView TextView \"Available\"", screen);
            // The newline right after the label shows the button is no longer followed by
            // "disabled", so it stays usable.
            Assert.Contains("checkoutButton Button [Check out]\n", screen);
            lock (Store)
                Assert.DoesNotContain(Store.ETitleCheckouts, l => l.Card == Card && l.Record == 1029);
        }

        /// <summary>Signs in at Riverside, answering the question the secured account asks.</summary>
        private void SignedIn()
        {
            // Fails the test at once if sign-in or the security question leaves any screen other
            // than the dashboard.
            Assert.Contains("== LibraryDashboardActivity", SignIn());
        }

        /// <summary>
        /// Opens the side menu and taps the given drawer item.
        /// </summary>
        private string Menu(string item) => Do("tap LibraryMenuHomeButton", "tap " + item);

        private string Search(string keyword)
        {
            Menu("DrawerListItemFind");
            // Typing the keyword and tapping search leaves the results screen.
            return Do("type search_text " + keyword, "tap search_button");
        }

        /// <summary>The commands that search the keyword and open the first result's details, then the given ones.</summary>
        private static string[] Details(string keyword, params string[] then) =>
            new[] { "tap LibraryMenuHomeButton", "tap DrawerListItemFind", "type search_text " + keyword, "tap search_button", "item keywordSearchResultsListView 0" }
                .Concat(then).ToArray();

        /// <summary>The details screen shows the title's new status, and so does its row in the results once back.</summary>
        private void AssertShownOnDetailsAndResults(string details, string status)
        {
            Assert.Contains($"availabilityTextView TextView \"{status}\"", details);
            // Going back returns to the results, where the same title's row must show the new
            // status too.
            Assert.Contains($"findResultStatusMsg TextView \"{status}\"", Do("back"));
        }

        /// <summary>Types the ISBN on the camera's manual entry screen and searches it; then runs the given commands.</summary>
        private string FindIsbn(string isbn, params string[] then)
        {
            ScanABook();
            // ScanABook leaves the camera open, and barcodeEntryButton switches it to typing the
            // ISBN.
            return Do(new[] { "tap barcodeEntryButton", "type IsbnEditText " + isbn, "tap SearchButton" }.Concat(then).ToArray());
        }

        /// <summary>Signs in and opens the camera from the menu, allowing it.</summary>
        private void OpenCamera()
        {
            SignedIn();
            ScanABook();
        }

        /// <summary>
        /// Opens the camera from the menu and allows it when it asks, which it does half a second after it opens, the first
        /// time.
        /// </summary>
        private void ScanABook()
        {
            // The || runs the 700 ms wait only when the menu screen doesn't already show Allow. If
            // neither screen shows it, permission was granted before and nothing is tapped.
            if (Menu("DrawerListItemScanABook").Contains("[Allow]") || Do("wait 700").Contains("[Allow]"))
                Do("tap \"Allow\"");
        }
    }
}
