/*
 * Displays the account view model's notification list in a RecyclerView with pull-to-refresh.
 * OnCreate builds the adapter, binds it and hands it the view model's list. When the intent flag
 * asks for it, OnCreate also hides the home button and locks the drawer closed. Refresh and
 * item-click handlers are attached in OnSubscribe and detached in OnUnsubscribe. OnResume clears
 * the notification alert flag and redraws the list.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using MyLibrary.ViewModels;
using Innovative.MyLibrary.Services;
using Autofac;
using MyLibrary.Adapters;
using EventArgs = System.EventArgs;
using Innovative.MyLibrary.Domain.Resourses;

namespace MyLibrary.Activities
{
    [Activity(Label = "Notifications",ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale)]
    public class NotificationsActivity : BaseDrawerActivity
    {
        /// <summary>
        /// Resolved from the shared container when the field is initialised, so it is ready before
        /// OnCreate runs.
        /// </summary>
        private MyAccountViewModel _myAccountViewModel =
            DependencyContainer.Container.Resolve<MyAccountViewModel>();

        private RecyclerView _recyclerView;
        private NotificationsAdapter _adapter;
        private AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout _swipeRefreshLayout;
        
        

        protected override int LayoutResource => Resource.Layout.NotificationLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.notifications_lbl);
            base.OnCreate(savedInstanceState);

            _adapter = new NotificationsAdapter(this);

            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            _swipeRefreshLayout = FindViewById<AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);


            // LinearLayoutManager built from a context lays items out as a vertical single-column
            // list.
            _recyclerView.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this));

            // False is passed as the fallback, so navigation stays enabled unless the intent sets
            // the flag.
            var turnNavOff = GetBoolFromIntent(Innovative.MyLibrary.Domain.Resourses.Consts.Strings.TurnOffNavButton, false);
            if (turnNavOff)
            {
                HomeButton.Visibility = Android.Views.ViewStates.Invisible;
                DrawerLayout.SetDrawerLockMode(AndroidX.DrawerLayout.Widget.DrawerLayout.LockModeLockedClosed);
            }
            
            _recyclerView.SetAdapter(_adapter);

            _adapter.Notifications = _myAccountViewModel.Notifications;
        }

        

        /// <summary>
        /// e is used as an index into the view model's list, so the adapter must show that same
        /// list in the same order; ?. skips only a null item.
        /// </summary>
        void Adapter_ItemClick(object sender, int e)
        {
            _myAccountViewModel.Notifications[e]?.Action.Invoke();
        }

        /// <summary>
        /// Once the awaited check finishes, the list is handed to the adapter again and redrawn,
        /// and Refreshing is set to false to stop the spinner.
        /// </summary>
        private async void RefreshNotifications(object sender, EventArgs e)
        {
            await _myAccountViewModel.CheckForNotifications(false);
            _adapter.Notifications = _myAccountViewModel.Notifications;

            _adapter.NotifyDataSetChanged();
            _swipeRefreshLayout.Refreshing = false;
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();
            // Each += here needs the matching -= in OnUnsubscribe; otherwise handlers pile up and
            // fire more than once.
            _swipeRefreshLayout.Refresh += RefreshNotifications;
            _adapter.ItemClick += Adapter_ItemClick;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();
            _swipeRefreshLayout.Refresh -= RefreshNotifications;
            _adapter.ItemClick -= Adapter_ItemClick;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Cleared on every resume, so viewing this screen counts as having seen the alert.
            _myAccountViewModel.ShowNotificationAlert = false;
            _adapter.NotifyDataSetChanged();
        }
    }
}
