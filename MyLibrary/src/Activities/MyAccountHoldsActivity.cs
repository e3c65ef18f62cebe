/*
 * Shows the patron's holds in a list and lets each hold be frozen or resumed, cancelled, or moved
 * to another pickup location. OnCreate first makes sure library details are loaded, then fetches
 * the holds on a pool thread; FetchHolds chains RefreshListView, which rebuilds _holds and the
 * adapter on the UI thread. An item's modify button opens an action dialog, and that dialog's
 * closed event routes the chosen action. Cancel passes through a confirmation dialog, while a
 * location change passes through PickLocationActivity and comes back in OnActivityResult.
 * _selectedHold carries the hold between these steps, so HoldsModifyButton_ItemClick must set it
 * before any of those handlers runs.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Adapters;
using MyLibrary.Fragments;
using MyLibrary.Helpers;
using MyLibrary.Managers;
using MyLibrary.ViewModels;
using Newtonsoft.Json;


namespace MyLibrary.Activities
{
    [Activity(Label = "My Account",
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class MyAccountHoldsActivity : BaseDrawerActivity
    {
        /// <summary>
        /// Created per activity, while the library details view model is resolved from the
        /// container; OnCreate fetches the library only when that model's Library is still null.
        /// </summary>
        private readonly MyAccountHoldsViewModel _viewModel = new MyAccountHoldsViewModel();
        private readonly LibraryDetailsViewModel _librarydetailsViewModel = DependencyContainer.Container.Resolve<LibraryDetailsViewModel>();

        /// <summary>
        /// A copy of the view model's holds, rebuilt on every refresh; item positions passed to
        /// HoldsModifyButton_ItemClick index into it.
        /// </summary>
        private ObservableCollection<Hold> _holds;
        /// <summary>
        /// The hold whose action dialog was last opened; the dialog handler, the cancel
        /// confirmation and the location result all act on it.
        /// </summary>
        private Hold _selectedHold;
        private AppSettingsManager _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();
        private MyAccountHoldsListAdapter _holdsAdapter;
        private ListView _holdsListView;
        private TextView _holdsEmptyTextView;

        protected override int LayoutResource => Resource.Layout.MyAccountHolds;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.side_menu_my_account);

            base.OnCreate(savedInstanceState);

            _holdsListView = FindViewById<ListView>(Resource.Id.lvHolds);
            _holdsEmptyTextView = FindViewById<TextView>(Resource.Id.tvHoldsEmpty);

            // The ListView shows this text view by itself whenever it has no adapter or the
            // adapter is empty.
            _holdsListView.EmptyView = _holdsEmptyTextView;

            _holdsListView.Visibility = Android.Views.ViewStates.Visible;

            // The action dialog later reads PatronCanFreezeHold from these details, so they are
            // fetched for the current library id before the holds.
            if (_librarydetailsViewModel.Library == null)
            {
                await _librarydetailsViewModel.FetchLibraryCommand(_settings.CurrentLibraryId);
            }

            MsgHelper.ShowLoading();

            // FetchHolds runs off the UI thread; RefreshListView marshals back to it, and the
            // loading indicator is hidden there as well as here.
            await Task.Run(async () => { await FetchHolds(); });

            MsgHelper.HideLoading();
        }
       
        public override string GetAnalyticsScreenName()
        {
            return "Holds";
        }

        public void HoldsModifyButton_ItemClick(int itemPosition)
        {
            // Taps are ignored when offline, and also before the first fetch has produced _holds.
            if (!IsConnected)
            {
                return;
            }
            
            if (_holds == null)
            {
                return;
            }

            _selectedHold = _holds[itemPosition];

            var ft = FragmentManager.BeginTransaction();

            if (ft == null)
            {
                return;
            }

            // The library's freeze permission is passed to the dialog together with the selected
            // hold.
            var holdDialogFragment = new HoldActionsDialogFragment(_selectedHold, _librarydetailsViewModel.Library.PatronCanFreezeHold);

            // When the dialog closes, MenuDialog_DialogClosed receives the chosen action as a
            // string.
            holdDialogFragment.DialogClosed += MenuDialog_DialogClosed;

            holdDialogFragment.Show(ft, "Dialog");
        }

        /// <summary>
        /// useCache is passed as both arguments of FetchAccountHolds, and refreshes after a change
        /// pass false. ContinueWith runs RefreshListView once the fetch task completes, including
        /// when it faults.
        /// </summary>
        private async Task FetchHolds(bool useCache = true)
        {
            await _viewModel.FetchAccountHolds(useCache, useCache).ContinueWith(arg => RefreshListView());
        }

        private void RefreshListView()
        {
            RunOnUiThread(() =>
                          {
                              _holds = new ObservableCollection<Hold>(_viewModel.Holds);

                              // The first refresh creates and attaches the adapter; later
                              // refreshes hand the new collection to the existing adapter and
                              // notify the list to redraw.
                              if (_holdsListView.Adapter == null)
                              {
                                  _holdsAdapter = new MyAccountHoldsListAdapter(this, _holds);

                                  _holdsListView.Adapter = _holdsAdapter;
                              }
                              else
                              {
                                  _holdsAdapter.HoldsItemsChanged(_holds);

                                  _holdsAdapter.NotifyDataSetChanged();

                                  _holdsListView.RefreshDrawableState();
                              }

                              MsgHelper.HideLoading();
                          });
        }

        private async void MenuDialog_DialogClosed(object sender, HoldDialogEventArgs e)
        {
            if (!IsConnected)
            {
                return;
            }

            FragmentTransaction ft = null;

            // "freeze" toggles the frozen state, "cancel" asks for confirmation and
            // "changeLocation" opens the location picker; any other value does nothing.
            switch (e.ActionResult)
            {
                case "freeze":
                    MsgHelper.ShowLoading();

                    // One action both suspends and resumes: a frozen hold gives suspend false,
                    // which sends "begin_resume_hold" and requests Frozen false.
                    bool suspend = !_selectedHold.Frozen;
                    string screenName = GetAnalyticsScreenName();
                    string action = suspend ? "begin_suspend_hold" : "begin_resume_hold";
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", screenName, action), "action");

                    var res = await _viewModel.FreezePhysicalHoldCommand(_selectedHold, !_selectedHold.Frozen, _selectedHold.Title);

                    if (res == ActionResult.Success)
                    {
                        SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), suspend ? "hold_suspended" : "hold_resumed"), "action");
                        await Task.Run(async () => { await FetchHolds(false); });
                    }
                    else if(res == ActionResult.Faild)
                    {
                        // Results other than Success and Faild send no outcome event, and the
                        // loading indicator is hidden in every case.
                        SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), suspend ? "suspend_hold_failed" : "resume_hold_failed"), "action");
                    }
                    MsgHelper.HideLoading();
                    break;
                case "cancel":
                    // Nothing is cancelled yet; the hold is cancelled only in
                    // AlertDialog_DialogClosed, after the user accepts.
                    ft = this.FragmentManager.BeginTransaction();
                    
                    var alertDialogFragment = new AlertDialogFragment(GetString(Resource.String.my_account_holds_cancel_title_dialog_message),
                                                                      GetString(Resource.String.my_account_holds_cancel_title),
                                                                      GetString(Resource.String.my_account_cancel_hold_cancel));
                    alertDialogFragment.DialogClosed += AlertDialog_DialogClosed;

                    alertDialogFragment.Show(ft, "Hold_Alert_Dialog");
                    break;
                case "changeLocation":
                    Intent pickLocationActivity = new Intent(this, typeof(PickLocationActivity));

                    // The hold travels as JSON so that PickLocationActivity can read its current
                    // pickup location.
                    pickLocationActivity.PutExtra("hold", JsonConvert.SerializeObject(_selectedHold));

                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "begin_change_pickup_location"), "action");
                    // The result arrives in OnActivityResult, which does not check request code 0.
                    StartActivityForResult(pickLocationActivity, 0);
                    break;
            }
        }

        private async void AlertDialog_DialogClosed(object sender, AlertDialogEventArgs e)
        {
            // Declining leaves the hold untouched and sends no analytics.
            if (!e.IsAccepted)
            {
                return;
            }

            MsgHelper.ShowLoading();

            SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "begin_cancel_hold"), "action");

            bool success;

            // E-book holds are cancelled by vendor name and vendor item id; other holds are
            // cancelled by hold id and record.
            if (_selectedHold.IsEBook)
            {
                string eBookId = _selectedHold?.VendorItemId;
                string vendorName = _selectedHold?.VendorName;

                success = await _viewModel.CanceEbookHoldCommand(vendorName, eBookId);
            }
            else
            {
                success = await _viewModel.CancelHoldCommand(_selectedHold.Id, _selectedHold.Record);
            }

            if (success)
            {
                SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "hold_canceled"), "action");

                // The list is refreshed before the success message, and the loading indicator is
                // hidden after both.
                await Task.Run(async () => { await FetchHolds(false); });

                MsgHelper.ShowSuccessMessage(GetString(Resource.String.extend_hold_error_succsefull));
            }
            else
            {
                SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "cancel_hold_failed"), "action");
            }
            MsgHelper.HideLoading();

        }

        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only the non-OK branch uses this value. A Canceled result carrying FromScreen from
            // PickLocationActivity counts as a failed change. A plain back press returns no
            // intent, so fromScreen stays empty and no event is sent.
            var fromScreen = data?.GetStringExtra("FromScreen") ?? string.Empty;
            if (resultCode == Result.Ok)
            {
                if (!IsConnected)
                {
                    return;
                }

                // The picker stores the chosen location as JSON under "location".
                var location = JsonConvert.DeserializeObject<Location>(data.GetStringExtra("location"));

                if (location != null)
                {
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "pickup_location_changed"), "action");

                    await Task.Run(() => { MsgHelper.ShowLoading(); });

                    // This acts on the hold that was selected when its action dialog was opened.
                    var isSucess = await _viewModel.ChangeLocationCommand(_selectedHold.Id, location);

                    if (isSucess)
                    {
                        // This refresh passes useCache as false, like the refresh after freeze
                        // and cancel.
                        await Task.Run(async () => { await FetchHolds(false); });
                    }

                    await Task.Run(() => { MsgHelper.HideLoading(); });
                }
            }
            else if (fromScreen == "PickLocationActivity")
            {
                SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "change_pickup_location_failed"), "action");
            }
        }

        /// <summary>
        /// Back always finishes with an OK result and an empty intent, whatever happened on this
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent resultActivity = new Intent();

            SetResult(Result.Ok, resultActivity);

            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar home button behaves as back; the base class still receives the item
                // after Finish.
                case Android.Resource.Id.Home: //back button
                    OnBackPressed();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
