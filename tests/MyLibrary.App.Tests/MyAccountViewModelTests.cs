/*
 * Resolves the account view model and the settings manager from the container the App fixture
 * built. Each test signs the seeded patron in through IAuthService for library 1, runs a fetch and
 * compares the result with the server's Store. Handlers on PropertyChanged record which parts each
 * fetch announces and in what order. The fixture's device switches connectivity off and on around
 * a fetch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Managers;
using MyLibrary.ViewModels;
using Xunit;

namespace MyLibrary.App.Tests
{
    /// <summary>
    /// The account view model's fetches against the replacement server, for the seeded patron of Riverside.
    /// </summary>
    [Collection("App")]
    public class MyAccountViewModelTests
    {
        /// <summary>
        /// Used both to sign in and to filter Store rows, so the expected counts cover only this
        /// patron.
        /// </summary>
        const string Card = "21234000000001";
        readonly AppFixture _app;
        /// <summary>
        /// Field initialisers run when xUnit creates the class. That happens after the collection
        /// fixture has started the app, so the container exists by then.
        /// </summary>
        readonly MyAccountViewModel _viewModel = DependencyContainer.Container.Resolve<MyAccountViewModel>();
        readonly AppSettingsManager _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();

        public MyAccountViewModelTests(AppFixture app)
        {
            _app = app;
        }

        async Task SignIn()
        {
            // The current library is set to the same id the token is requested for.
            _settings.CurrentLibraryId = 1;
            var token = await DependencyContainer.Container.Resolve<IAuthService>().GetAccessTokenForPatron(Card, "1234", 1, false);
            Assert.False(token.HasError);
        }

        [Fact]
        public async Task FetchAll_LoadsThePatronsAccountAndTellsEachPart()
        {
            await SignIn();
            var told = new List<string>();
            _viewModel.PropertyChanged += (s, e) => told.Add(e.PropertyName);

            await _viewModel.FetchAll(false);

            var store = _app.Server.Store;
            Assert.Equal("Ada Reader", _viewModel.Profile.Name);
            // Physical and e-title checkouts are added together, so the view model's list is
            // expected to merge both kinds; the holds check below works the same way.
            Assert.Equal(store.Checkouts.Count(l => l.Card == Card) + store.ETitleCheckouts.Count(l => l.Card == Card), _viewModel.Checkouts.Count);
            Assert.Equal(store.Holds.Count(h => h.Card == Card) + store.ETitleHolds.Count(h => h.Card == Card), _viewModel.Holds.Count);
            // Fines are compared by their summed amount, not by count.
            Assert.Equal(store.Fines.Where(f => f.Card == Card).Sum(f => f.TotalAmount), _viewModel.Fines.Sum(f => f.TotalAmount));
            // Each part is announced once, in this order.
            Assert.Equal(new[] { "Profile", "Checkouts", "Holds", "Fines" }, told);
        }

        [Fact]
        public async Task TwoFetchesStartedOnTheUiThread_BothFinish()
        {
            await SignIn();
            var started = new TaskCompletionSource<Task>();

            // Both fetches start inside a UI-thread callback. The outer task completes once the
            // callback has run, and its result is the combined fetch task.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.RunOnUiThread(() => started.SetResult(
                Task.WhenAll(_viewModel.FetchAccountCheckouts(false, false), _viewModel.FetchAccountCheckouts(false, false))));

            // Each wait races a ten-second delay, and Assert.Same fails if the delay wins. A
            // deadlock on the UI thread therefore shows up as a failure, not a hung test.
            Assert.Same(started.Task, await Task.WhenAny(started.Task, Task.Delay(10000)));
            Assert.Same(started.Task.Result, await Task.WhenAny(started.Task.Result, Task.Delay(10000)));
        }

        [Fact]
        public async Task FetchOffline_KeepsTheListAndStillTellsIt()
        {
            await SignIn();
            await _viewModel.FetchAccountCheckouts(false, false);
            var checkouts = _viewModel.Checkouts;
            var told = new List<string>();
            _viewModel.PropertyChanged += (s, e) => told.Add(e.PropertyName);

            _app.Device.Execute("offline");
            await _viewModel.FetchAccountCheckouts(false, false);
            // Connectivity is restored before the asserts, so a failing assert does not leave the
            // device offline for the next test.
            _app.Device.Execute("online");

            // The offline fetch keeps the very same list instance, not a new or emptied one, and
            // still raises Checkouts exactly once.
            Assert.Same(checkouts, _viewModel.Checkouts);
            Assert.Equal(new[] { "Checkouts" }, told);
        }

        [Fact]
        public async Task CheckForNotifications_LoadsTheNoticesNotYetOver()
        {
            var told = new List<string>();
            _viewModel.PropertyChanged += (s, e) => told.Add(e.PropertyName);

            await _viewModel.CheckForNotifications(true);

            var store = _app.Server.Store;
            // A notice counts while Started plus its StopInHours is later than the current UTC
            // time; notices that have expired are left out.
            Assert.Equal(store.Notifications.Count(n => store.Started.AddHours(n.StopInHours) > System.DateTime.UtcNow), _viewModel.NotificationsCount);
            Assert.Equal(new[] { "Notifications" }, told);
        }
    }
}
