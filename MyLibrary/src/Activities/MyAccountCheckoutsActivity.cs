/*
 * Lists the account's checkouts and lets each row be returned or renewed. OnCreate shows a loading
 * overlay while FetchCheckouts loads on a background task. RefreshListView copies the view model's
 * checkouts into _checkouts on the UI thread and binds or updates the adapter.
 * DidClickCheckinButton and DidClickRenewButton pass a row position to HandleActionClick, which
 * runs the view model command, sends analytics and, on success, refetches and shows a message.
 * Leaving by back or home always hands Result.Ok to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Adapters;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;
using Result = Android.App.Result;

namespace MyLibrary.Activities
{
    [Activity(Label = "My Account", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]
    public class MyAccountCheckoutsActivity : BaseDrawerActivity
    {
        /// <summary>
        /// Picks the view model command and analytics labels in HandleActionClick, and the success
        /// message in HandleSuccessAction.
        /// </summary>
        public enum CheckoutActionType
        {
            Checkin = 1,
            Renew = 2
        };

        /// <summary>
        /// UI-thread copy of the view model's checkouts, replaced on every refresh; row positions
        /// passed to HandleActionClick index into it.
        /// </summary>
        private ObservableCollection<Checkout> _checkouts;

        private readonly MyAccountCheckoutViewModel _viewModel = new MyAccountCheckoutViewModel();
        private MyAccountCheckoutsListAdapter _checkoutAdapter;
        
        private ListView _checkoutsListView;
        private TextView _checkoutsEmptyTextView;

        public override string GetAnalyticsScreenName()
        {
            // First bracket of every analytics label, giving for example "[Checked
            // Out].[begin_return]".
            return "Checked Out";
        }
        
        protected override int LayoutResource => Resource.Layout.MyAccountCheckoutsLayout;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.my_account);

            base.OnCreate(savedInstanceState);

            // Views
            _checkoutsListView = FindViewById<ListView>(Resource.Id.myAccountCheckoutsListview);
            _checkoutsEmptyTextView = FindViewById<TextView>(Resource.Id.myAccountCheckoutsEmptyTextView);
            // End Views

            _checkoutsListView.EmptyView = _checkoutsEmptyTextView;
            // Visible from the start; with the EmptyView set above, the empty text takes the
            // list's place while the adapter has no rows.
            _checkoutsListView.Visibility = ViewStates.Visible;

            MsgHelper.ShowLoading();
            // Fetching on a pool thread keeps the UI thread free while the overlay shows;
            // RefreshListView posts back to the UI thread on its own.
            await Task.Run(async () =>
            {
                await FetchCheckouts(true);
            });
            MsgHelper.HideLoading();
        }
        
        public async void DidClickCheckinButton(int itemPosition)
        {
            await HandleActionClick(itemPosition, CheckoutActionType.Checkin);
        }

        public async void DidClickRenewButton(int itemPosition)
        {
            await HandleActionClick(itemPosition, CheckoutActionType.Renew);
        }
        
        /// <summary>
        /// Always returns Result.Ok, even when nothing changed, so the caller refetches its counts.
        /// </summary>
        public override void OnBackPressed()
        {
            var intent = new Intent();
            SetResult(Result.Ok, intent);

            Finish();
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                OnBackPressed();
            }

            return base.OnOptionsItemSelected(item);
        }
        
        /// <summary>
        /// Returns false without any overlay or analytics when offline, and itemPosition must be a
        /// valid index into _checkouts. On failure the overlay is hidden here; on success
        /// HandleSuccessAction hides it.
        /// </summary>
        private async Task<bool> HandleActionClick(int itemPosition, CheckoutActionType actionType)
        {
            if (!IsConnected)
            {
                return false;
            }

            var checkout = _checkouts[itemPosition];

            MsgHelper.ShowLoading();

            var result = ActionResult.Faild;
            switch (actionType)
            {
                case CheckoutActionType.Checkin:
                {
                    SendAnalytics("ML_CHECKOUTS",
                        string.Format("[{0}].[{1}]",
                            GetAnalyticsScreenName(),
                            "begin_return"), "action");

                    // Check-in identifies the item by vendor name and vendor item id, while renew
                    // uses the checkout Id.
                    result = await _viewModel.CheckinCommand(checkout.VendorName, checkout.VendorItemId);

                    if (result == ActionResult.Success)
                    {
                        SendAnalytics("ML_CHECKOUTS",
                            string.Format("[{0}].[{1}]",
                            GetAnalyticsScreenName(),
                            "returned"), "action");
                    }
                    else
                    {
                        SendAnalytics("ML_CHECKOUTS",
                            string.Format("[{0}].[{1}]",
                            GetAnalyticsScreenName(),
                            "return_failed"), "action");
                    }
                }
                    break;
                case CheckoutActionType.Renew:
                {
                    SendAnalytics("ML_CHECKOUTS",
                        string.Format("[{0}].[{1}]",
                            GetAnalyticsScreenName(),
                            "begin_renew"), "action");
                    
                    result = await _viewModel.RenewCheckoutCommand(checkout.Id, HandleSuccessAction);

                    // Only Success and Faild send an end event; any other renew result sends none
                    // and is still treated as a failure below.
                    if (result == ActionResult.Success)
                    {
                        SendAnalytics("ML_CHECKOUTS",
                            string.Format("[{0}].[{1}]",
                            GetAnalyticsScreenName(),
                            "renewed"), "action");
                    }
                    else if (result == ActionResult.Faild)
                    {
                        SendAnalytics("ML_CHECKOUTS",
                            string.Format("[{0}].[{1}]",
                            GetAnalyticsScreenName(),
                            "renew_failed"), "action");
                    }
                }
                    break;
            }

            if (result != ActionResult.Success)
            {
                MsgHelper.HideLoading();
                return false;
            }

            await HandleSuccessAction(actionType, checkout.Id);

            return true;
        }

        /// <summary>
        /// Reloads without the cache, then finds the checkout by id in the new list. If it is gone,
        /// as after a return, the due date stays empty. A renew message gets the due date in the
        /// current culture's short date format.
        /// </summary>
        private async Task HandleSuccessAction(CheckoutActionType actionType, int checkoutId)
        {
            await Task.Run(async () =>
            {
                await FetchCheckouts(false);
            });

            var checkout = _checkouts.FirstOrDefault(c => c.Id == checkoutId);
            string dueDate = string.Empty;
            if (checkout != null)
            {
                dueDate = checkout.DueDate.ToShortDateString();
            }

            MsgHelper.ShowSuccessMessage(actionType == CheckoutActionType.Checkin ? GetString(Resource.String.my_account_return_success) : string.Format(GetString(Resource.String.my_account_renew_success), dueDate));

            MsgHelper.HideLoading();
        }

        /// <summary>
        /// Both view model arguments receive the same flag. ContinueWith runs RefreshListView after
        /// the fetch, whether it succeeded or faulted.
        /// </summary>
        private async Task FetchCheckouts(bool useCache)
        {
            await _viewModel.FetchAccountCheckouts(useCache, useCache).ContinueWith(arg =>
            {
                RefreshListView();
            });
        }

        private void RefreshListView()
        {
            RunOnUiThread(() =>
            {
                // A new collection built from the view model's checkouts, so _checkouts and the
                // adapter never hold the view model's own collection object.
                _checkouts = new ObservableCollection<Checkout>(_viewModel.Checkouts);

                // The adapter is created on the first refresh only; later refreshes hand it the
                // new collection and ask the ListView to redraw.
                if (_checkoutsListView.Adapter == null)
                {
                    _checkoutAdapter = new MyAccountCheckoutsListAdapter(this, _checkouts);
                    _checkoutsListView.Adapter = _checkoutAdapter;
                }
                else
                {
                    _checkoutAdapter.CheckoutItemsChanged(_checkouts);

                    _checkoutAdapter.NotifyDataSetChanged();
                    _checkoutsListView.RefreshDrawableState();
                }
            });
        }
    }
}
