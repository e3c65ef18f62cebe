/*
 * Signs a seeded patron in, opens My account and works each account screen through Do. Each test
 * then checks both the screen text and the server's Store, which Read accesses under its lock.
 * On-screen counts come from the seed data: five checkouts, four holds and a total owed ending in
 * 3.25. Rows are addressed by index, as in checkoutRenewButton#0, so the tests depend on the order
 * in which seeded rows are listed. Some tests edit Store under the lock mid-test to make the
 * server refuse a later request.
 */
using System;
using System.Linq;
using Xunit;

namespace MyLibrary.Jobs.Tests
{
    /// <summary>
    /// The account jobs (my account, checkouts, holds, fines, profile, PIN, notifications) as the seeded patrons run them:
    /// Ada (card 21234000000001) at Riverside (Sierra), Cora (card 22345000000001) at Lakeview (Polaris).
    /// </summary>
    public class AccountJobTests : JobTest
    {
        /// <summary>
        /// The card most tests sign in with; its PIN is 1234.
        /// </summary>
        private const string Ada = "21234000000001";

        /// <summary>Signs in (answering the question a secured account is asked) and opens My account from the menu.</summary>
        private string MyAccount(string card = Ada, string pin = "1234", string library = "Riverside")
        {
            // The returned My account screen text lets callers assert on it directly.
            SignIn(card, pin, library);
            return Do("tap LibraryMenuHomeButton", "tap DrawerListItemMyAccount");
        }

        private T Read<T>(Func<LibraryServer.Store, T> read)
        {
            // The delegate runs inside the Store lock, so reads do not overlap writes made under
            // the same lock.
            lock (Store)
                return read(Store);
        }

        private static void AssertShows(string screen, params string[] parts)
        {
            // Each part must appear somewhere in the screen; their order is not checked.
            foreach (var part in parts)
                Assert.Contains(part, screen);
        }

        [Fact]
        public void MyAccountShowsTheNameAndTheCounts()
        {
            // The total owed is matched on its digits only, so whatever precedes the number does
            // not matter.
            AssertShows(MyAccount(), "myAccountNameTextView TextView \"Ada Reader\"", "myAccountCheckoutValueTextView TextView \"5\"",
                "myAccountHoldsValueTextView TextView \"4\"", "3.25\"");
        }

        [Fact]
        public void ACheckoutIsRenewedAndAnEBookReturned()
        {
            MyAccount();
            // The due date is captured first so the renewed one can be checked as exactly 21 days
            // later.
            var due = Read(s => s.Checkouts.Single(c => c.Id == 501).DueDate);

            // Row 0 is checkout 501. Renewing it adds one renewal and 21 days to its due date, and
            // the snackbar shows the new date in short format.
            Do("tap myAccountCheckoutLayout", "tap checkoutRenewButton#0");

            var renewed = Read(s => s.Checkouts.Single(c => c.Id == 501));
            Assert.Equal((1, due.AddDays(21)), (renewed.Renewals, renewed.DueDate));
            var message = $"Renewed. The new due date is {renewed.DueDate.ToShortDateString()}.";
            Assert.Contains(message, WaitFor(message));

            // Row 4 is e-title checkout 701. Its button asks whether to return the e-book, and
            // Return removes it both from the server and from the list.
            Assert.Contains("title \"Return The Call of the Wild?\"", Do("tap checkoutRenewButton#4"));
            Do("tap \"Return\"");
            Assert.DoesNotContain(Read(s => s.ETitleCheckouts), c => c.Id == 701);
            Assert.DoesNotContain("The Call of the Wild", Screen);

            // Back on My account, the checkout count has dropped from 5 to 4.
            Assert.Contains("myAccountCheckoutValueTextView TextView \"4\"", Do("back"));
        }

        [Fact]
        public void ARenewalAtItsLimitIsRefusedAndOneWithAFeeWaitsForItsConfirmation()
        {
            MyAccount();
            var fines = Read(s => s.Fines.Count);

            // Row 1 is checkout 502, which already has 3 renewals, so the server refuses and its
            // count stays 3.
            Do("tap myAccountCheckoutLayout", "tap checkoutRenewButton#1");
            Assert.Contains("snackbar \"The checkout could not be renewed.\"", WaitFor("could not be renewed"));
            Assert.Equal(3, Read(s => s.Checkouts.Single(c => c.Id == 502).Renewals));

            // Row 2 is checkout 503, whose renewal adds a charge. Nothing changes until Yes is
            // tapped; after that, Renewals is 1 and the server holds one more fine.
            Assert.Contains("renewing this item adds a charge to your account. Do you want to renew it?\"\n  [Cancel] [Yes]", Do("tap checkoutRenewButton#2"));
            Assert.Equal(0, Read(s => s.Checkouts.Single(c => c.Id == 503).Renewals));
            Do("tap \"Yes\"");
            Assert.Equal(1, Read(s => s.Checkouts.Single(c => c.Id == 503).Renewals));
            Assert.Equal(fines + 1, Read(s => s.Fines.Count));

            // A confirmation the server refuses (the limit reached meanwhile) ends the loading and says so.
            Do("wait 3500", "tap checkoutRenewButton#2");
            // The renewal count is raised to 3 only after the question is showing, so the app
            // asked while renewal was still allowed and the server refuses on Yes.
            lock (Store)
                Store.Checkouts.Single(c => c.Id == 503).Renewals = 3;
            // The screen returned after Yes must no longer show the loading indicator.
            Assert.DoesNotContain("-- loading", Do("tap \"Yes\""));
            Assert.Contains("snackbar \"The checkout could not be renewed.\"", WaitFor("could not be renewed"));
        }

        [Fact]
        public void AHoldIsSuspendedMovedAndCancelled()
        {
            MyAccount();

            // Row 0 is hold 603. Suspending it here needs no date and sets Frozen at once, unlike
            // the date-picking suspension in the next test.
            Assert.Contains("message \"Hold suspended\"", Do("tap myAccountHoldsLayout", "tap holdModifyButton#0", "tap holdFreezeButton"));
            Assert.True(Read(s => s.Holds.Single(h => h.Id == 603).Frozen));

            Do("tap \"OK\"", "tap holdModifyButton#0", "tap holdChangeLocationButton");
            // Choosing the branch by name stores that branch's code as the hold's pickup location.
            Assert.Contains("Pick up at Riverside North Branch", Do("tap \"Riverside North Branch\""));
            Assert.Equal("rnort", Read(s => s.Holds.Single(h => h.Id == 603).PickupLocation));

            // Cancelling asks first in its own dialog. Accepting removes the hold, and My account
            // then counts 3 holds instead of 4.
            var dialog = Do("tap holdModifyButton#0", "tap holdCancelButton");
            Assert.Contains("dialog_title_text TextView \"Do you want to cancel this hold?\"", dialog);
            Assert.Contains("accept_button Button [Cancel hold]", dialog);
            Assert.Contains("no_action_button Button [Keep hold]", dialog);
            Do("tap accept_button");
            Assert.DoesNotContain(Read(s => s.Holds), h => h.Id == 603);
            Assert.Contains("myAccountHoldsValueTextView TextView \"3\"", Do("back"));
        }

        [Fact]
        public void APolarisHoldIsSuspendedUntilThePickedDate()
        {
            // The second seeded patron and library. Here a suspension takes a date.
            MyAccount("22345000000001", "4321", "Lakeview");

            var screen = Do("tap myAccountHoldsLayout", "tap holdModifyButton#0", "tap holdFreezeButton");
            // The date picker opens on tomorrow.
            Assert.Contains($"datePicker DatePicker {DateTime.Today.AddDays(1):yyyy-MM-dd}", screen);

            // Picking a date 20 days ahead stores that exact midnight date as ActivationDate along
            // with Frozen, and the message shows it in short date format.
            var picked = DateTime.Today.AddDays(20);
            Assert.Contains($"is suspended until {picked.ToShortDateString()}", Do($"type datePicker {picked:yyyy-MM-dd}", "tap okButton"));
            var hold = Read(s => s.Holds.Single(h => h.Id == 605));
            Assert.Equal((true, picked), (hold.Frozen, hold.ActivationDate));
        }

        [Fact]
        public void FinesListEachChargeAndTheTotal()
        {
            MyAccount();
            // The total line is matched on its label and then on its digits only.
            AssertShows(Do("tap myAccountOwedLayout"), "tvOwedSum TextView \"Total owed: ", "3.25\"", "textView_owed_title TextView \"Dracula\"",
                "textView_owed_format TextView \"Card fee\"");
        }

        [Fact]
        public void TheProfileChangesTheEmailAndShowsTheCard()
        {
            MyAccount();

            // Confirming with Yes updates the email on screen and in the server's patron record.
            Do("tap myAccountProfileLayout", "tap btnChangeEmail", "type email ada@new.example.org");
            Assert.Contains("tvEmail TextView \"ada@new.example.org\"", Do("tap \"Yes\""));
            Assert.Equal("ada@new.example.org", Read(s => s.Patrons.Single(p => p.CardNumber == Ada).Email));

            // Show card draws the card number as a Code 128 barcode.
            Assert.Contains($"barcode CODE_128 \"{Ada}\"", Do("tap btnShowCard"));
        }

        [Fact]
        public void ThePinIsChangedWithTheCurrentOne()
        {
            MyAccount();
            Do("tap myAccountProfileLayout", "tap btn_change_pin", "type currentPin 1234");

            // Show reveals the typed PIN and turns the button into Hide. A second tap masks the
            // PIN with one dot per digit and turns it back into Show.
            Assert.Contains("currentPin EditText \"1234\"", Do("tap showCurrentPinButton"));
            Assert.Contains("showCurrentPinButton Button [Hide]", Screen);
            Assert.Contains("currentPin EditText \"••••\"", Do("tap showCurrentPinButton"));
            Assert.Contains("showCurrentPinButton Button [Show]", Screen);

            Do("type newPin 5678", "type retypeNewPin 5678", "tap changePinButton");
            Assert.Equal("5678", Read(s => s.Patrons.Single(p => p.CardNumber == Ada).Pin));
            // After the change, and a wait of 1200 ms, the profile screen is still the one
            // showing.
            Assert.StartsWith("== MyAccountProfileActivity", Do("wait 1200"));
        }

        [Fact]
        public void AShortMismatchedOrWrongPinIsRefused()
        {
            MyAccount();

            // With only three digits typed as the current PIN, the new PIN field stays empty and
            // disabled.
            var screen = Do("tap myAccountProfileLayout", "tap btn_change_pin", "type currentPin 123");
            Assert.Contains("newPin EditText \"\" hint \"New PIN\" disabled", screen);

            // Mismatched new PINs show an error and disable the button. Correcting the retype lets
            // the request go, but the current PIN 9999 is wrong, so the server refuses and the
            // stored PIN stays 1234.
            screen = Do("type currentPin 9999", "type newPin 5678", "type retypeNewPin 5679");
            Assert.Contains("errorMessageTextView TextView \"The new PINs do not match.\"", screen);
            Assert.Contains("changePinButton Button [Change PIN] disabled", screen);

            Do("type retypeNewPin 5678", "tap changePinButton");
            Assert.Contains("snackbar \"Your PIN could not be changed", WaitFor("could not be changed"));
            Assert.Equal("1234", Read(s => s.Patrons.Single(p => p.CardNumber == Ada).Pin));
        }

        [Fact]
        public void NotificationsListTheNoticesNotYetOver()
        {
            MyAccount();

            // Two notices are listed; the one whose time is over is left out.
            var screen = Do("tap LibraryMenuHomeButton", "tap DrawerListItemNotifications");

            Assert.Contains("recyclerView RecyclerView (2 rows)", screen);
            Assert.Contains("The catalogue will be offline for maintenance this weekend.", screen);
            Assert.DoesNotContain("Last week's maintenance is over.", screen);
        }

        [Theory]
        [InlineData("dashboardCheckoutsButton", "== MyAccountCheckoutsActivity")]
        [InlineData("dashboardHoldsButton", "== MyAccountHoldsActivity")]
        public void TheDashboardShortcutsLandWhereTheyPointAfterSigningIn(string shortcut, string landing)
        {
            ChooseLibrary();
            // A dashboard shortcut tapped while signed out leads to sign-in, and after sign-in and
            // the secured-account answer it lands on the screen the shortcut points to.
            Do("tap SkipButton", "tap " + shortcut, "type BarcodeEditText " + Ada, "type PinEditText 1234", "tap SignInButton");

            Assert.StartsWith(landing, AnswerTheSecuredAccountQuestion());
        }

        [Fact]
        public void OfflineTheAccountIsRefusedAndItsActionsChangeNothing()
        {
            MyAccount();
            // The list was loaded before going offline; a renew tap while offline leaves the
            // server's renewal count at 0.
            Do("tap myAccountCheckoutLayout", "offline", "tap checkoutRenewButton#0");
            Assert.Equal(0, Read(s => s.Checkouts.Single(c => c.Id == 501).Renewals));

            Do("back", "tap LibraryMenuHomeButton", "tap DrawerListItemMyAccount");
            Assert.Contains("snackbar \"There is no internet connection.\"", WaitFor("no internet connection"));

            // Notifications still list both rows while offline.
            var notices = Do("tap LibraryMenuHomeButton", "tap DrawerListItemNotifications");
            Assert.Contains("recyclerView RecyclerView (2 rows)", notices);
        }
    }
}
