/*
 * Calls the app's account and title services directly against the test server, after signing in
 * through the ServiceTest base. Each test then checks the service's reply against the server's own
 * records, reached through Held. Renewals, hold changes, fines, email, PIN and notices are each
 * covered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Domain.Model.Services;
using Xunit;

namespace MyLibrary.Services.Tests
{
    /// <summary>The signed-in patron's account: renewals, hold changes, fines, profile changes, and the notices.</summary>
    public class AccountTests : ServiceTest
    {
        /// <summary>
        /// Single fails the test if loan id is missing.
        /// </summary>
        LibraryServer.Loan ServerLoan(int id) => Held(s => s.Checkouts.Single(l => l.Id == id));

        /// <summary>
        /// SingleOrDefault gives null once the hold is removed, which lets the cancellation check
        /// pass.
        /// </summary>
        LibraryServer.Hold ServerHold(int id) => Held(s => s.Holds.SingleOrDefault(h => h.Id == id));

        [Fact]
        public async Task ARenewal_MovesTheDueDateTheListShows()
        {
            await SignIn();
            var due = ServerLoan(501).DueDate;

            var renewed = await Get<ITitleService>().RenewCheckout(501);
            var checkouts = await Get<IAccountService>().GetCheckouts(false);

            Assert.True(renewed.Data.IsSuccess);
            // One renewal adds 21 days to the due date and counts one renewal, and the service's
            // checkout list shows that same date.
            Assert.Equal((due.AddDays(21), 1), (ServerLoan(501).DueDate, ServerLoan(501).Renewals));
            Assert.Equal(ServerLoan(501).DueDate, checkouts.Data.Single(c => c.Id == 501).DueDate);
        }

        [Fact]
        public async Task ARenewalWithAFee_WaitsForTheConfirmationAndIsCharged()
        {
            await SignIn();
            var service = Get<ITitleService>();

            // A renewal with a fee comes back with an error but still carries FeeCharged and an
            // override token. The loan stays unrenewed until that token is confirmed.
            var asked = await service.RenewCheckout(503);
            Assert.True(asked.HasError);
            Assert.True(asked.Data.FeeCharged);
            Assert.Equal(0, ServerLoan(503).Renewals);

            var confirmed = await service.RenewConfirmCheckout(503, asked.Data.OverrideToken);
            var fines = await Get<IAccountService>().GetFines(false);

            Assert.False(confirmed.HasError);
            Assert.Equal(1, ServerLoan(503).Renewals);
            // The confirmed renewal adds a $0.50 renewal fee, tied to the loan's title.
            Assert.Contains(fines.Data, f => f.ChargeTypeDisplay == "Renewal fee" && f.TotalAmount == 0.50m && f.Title == "A Tale of Two Cities");
        }

        [Fact]
        public async Task ARenewalAtTheLimit_IsRefused()
        {
            await SignIn();
            var due = ServerLoan(502).DueDate;

            var renewed = await Get<ITitleService>().RenewCheckout(502);

            Assert.True(renewed.HasError);
            Assert.Equal("max_renewals_reached", renewed.ErrorList.Single().Code);
            // At the limit the loan keeps 3 renewals and its old due date.
            Assert.Equal((due, 3), (ServerLoan(502).DueDate, ServerLoan(502).Renewals));
        }

        [Fact]
        public async Task Holds_AreFrozenUntilADateThawedMovedAndCancelled()
        {
            await SignIn();
            var service = Get<ITitleService>();
            var holds = await Get<IAccountService>().GetHolds(false);
            var until = DateTime.Today.AddDays(40);

            var frozen = await service.FreezePhysicalHold(603, true, until);
            var thawed = await service.FreezePhysicalHold(602, false);
            var moved = await service.ChangePickupLocationOfHold(603, new Location { Code = "rnort", Name = "Riverside North Branch" });
            var ready = await service.ChangePickupLocationOfHold(601, new Location { Code = "reast", Name = "Riverside East Branch" });

            // Only physical holds are compared here: 601, 602 and 603.
            Assert.Equal(new[] { 601, 602, 603 }, holds.Data.Where(h => !h.IsEBook).Select(h => h.Id).OrderBy(id => id));
            Assert.False(frozen.HasError || thawed.HasError || moved.HasError);
            // Freezing 603 stores the activation date, and moving it afterwards keeps the freeze.
            Assert.Equal((true, until, "rnort"), (ServerHold(603).Frozen, ServerHold(603).ActivationDate, ServerHold(603).PickupLocation));
            Assert.False(ServerHold(602).Frozen);
            Assert.True(ready.HasError);
            // Hold 601's move is refused, and its pickup stays "rmain".
            Assert.Equal("rmain", ServerHold(601).PickupLocation);
            // Fetching the holds again still shows 603 frozen at the new branch.
            var kept = (await Get<IAccountService>().GetHolds()).Data.Single(h => h.Id == 603);
            Assert.Equal((true, "rnort"), (kept.Frozen, kept.PickupLocation.Code));

            var cancelled = await service.CancelHold(603, "1008");

            Assert.True(cancelled.Data.ActionSucessful);
            Assert.Null(ServerHold(603));
            // After cancelling, 603 is gone from the server and from the fetched holds list.
            Assert.DoesNotContain((await Get<IAccountService>().GetHolds()).Data, h => h.Id == 603);
        }

        [Fact]
        public async Task Fines_ListThePatronsChargesWithTheirTitles()
        {
            await SignIn();

            var fines = await Get<IAccountService>().GetFines(false);

            // Fines come in server order. The card fee has no title, so Title is null.
            Assert.Equal(new[] { ("Dracula", "Overdue fine", 1.25m), (null, "Card fee", 2.00m) },
                fines.Data.Select(f => (f.Title, f.ChargeTypeDisplay, f.TotalAmount)));
        }

        [Fact]
        public async Task Email_IsChangedOnTheServerAndInTheKeptProfile()
        {
            await SignIn();
            var account = Get<IAccountService>();
            // Fetching the profile first means the later GetProfile() shows whether the kept
            // profile took the change.
            await account.GetProfile(false);

            var changed = await account.UpdateAccountEmail("ada@riverside.example.org");

            Assert.True(changed.Data.ActionSuccessful);
            Assert.Equal("ada@riverside.example.org", Held(s => s.Patron(Card).Email));
            Assert.Equal("ada@riverside.example.org", (await account.GetProfile()).Data.Email);
        }

        [Fact]
        public async Task Pin_IsChangedWithTheOldOneAndRefusedWithAWrongOne()
        {
            await SignIn();
            var account = Get<IAccountService>();

            var wrong = await account.UpdatePin("0000", "5555");
            Assert.True(wrong.HasError);
            Assert.Equal("pin_unable_to_change", wrong.ErrorList.Single().Code);
            // A wrong old PIN leaves the stored PIN unchanged.
            Assert.Equal(Pin, Held(s => s.Patron(Card).Pin));

            var changed = await account.UpdatePin(Pin, "5555");

            Assert.True(changed.Data.ActionSuccessful);
            Assert.Equal("5555", Held(s => s.Patron(Card).Pin));
            // Signing in with the new PIN proves the server accepts it.
            await SignIn(pin: "5555");
        }

        [Fact]
        public async Task Notifications_ShowTheCurrentNoticesAndMarkANewerOne()
        {
            // Notices are fetched without signing in.
            var account = Get<IAccountService>();

            var first = await account.GetNotifications();
            lock (Server.Store)
            {
                Server.Store.Notifications.Add(new LibraryServer.Notification { MessageCode = "closure", MessageText = "Closed Monday.", StartInHours = 30, StopInHours = 60 });
            }
            var second = await account.GetNotifications();

            Assert.Equal(new[] { "maintenance", "holiday" }, first.Data.Select(n => n.MessageCode));
            // On the first fetch every notice has type 1 and none is marked new.
            Assert.All(first.Data, n => Assert.Equal((1, false), (n.Type, n.IsNewOne)));
            // On the second fetch, notices returned before stay not new. Only the closure added
            // between the two fetches is marked new.
            Assert.Equal(new[] { false, false, true }, second.Data.Select(n => n.IsNewOne));
            Assert.Equal("closure", second.Data[2].MessageCode);
        }
    }
}
