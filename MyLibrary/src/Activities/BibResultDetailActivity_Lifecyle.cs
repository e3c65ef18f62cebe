/*
 * Shows one bibliographic record and lets the patron check it out or place a hold on it. OnCreate
 * binds the views, reads the record passed in the intent, fetches its full data through the view
 * model, then builds the UI. OnActivityResult handles the pickup-location and sign-in screens: a
 * chosen location triggers a hold straight away, while a successful sign-in only sets a flag.
 * OnResume reads that flag and retries the checkout or hold, so the retry runs once the activity
 * is back in the foreground. _viewModel.SelectedBib is the shared state that every step reads and
 * may replace.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using FFImageLoading;
using FFImageLoading.Views;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Validators;
using MyLibrary.Adapters;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using MyLibrary.Enums;

namespace MyLibrary.Activities
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale)]
    public partial class BibResultDetailActivity : BaseDrawerActivity
    {
        /// <summary>
        /// One view model per activity instance; its SelectedBib is set in OnCreate, may be
        /// replaced in OnActivityResult, and is read by the checkout and hold calls.
        /// </summary>
        private readonly BookDetailResultViewModel _viewModel = new BookDetailResultViewModel();
        /// <summary>
        /// Both helpers are resolved from DependencyContainer during field initialization, so the
        /// container must be built before Android creates this activity.
        /// </summary>
        private readonly IBibActionsHelper _bibActionsHelper = DependencyContainer.Container.Resolve<IBibActionsHelper>();
        private readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();
        private ListView _bibCopiesListView;
        private TextView _bibNameTextView;
        private TextView _bibAuthorTextView;
        private TextView _bibPublisherTextView;
        private TextView _bibTypeAndAvailabilityTextView;
        private TextView _bibDetailTextView;
        private TextView _bibHoldsTextView;
        private TextView _bibIsbnTextView;
        private TextView _bibEditionTextView;
        private ImageView _bibTypeImageView;
        private Button _sampleButton;
        private Button _checkoutButton;
        private Button _placeHoldButton;
        private ImageViewAsync _bibImageView;
        private ImageViewAsync _eVendorLogoImageView;
        private TextView _availabilityTextView;
        private TextView _bibSeriesTextView;
        private TextView _noCopiesTextView;
        private LinearLayout _copiesTitleBar;
        private BibCopiesListAdapter _bibCopiesListAdapter;
        private LinearLayout _bibDetailLinearLayoutCollapse;
        /// <summary>
        /// Starts as None, the enum's first and default value, until something assigns it.
        /// </summary>
        private ExtraItems _extraItemsMode;
        private bool _shouldExpand;
        private bool _block;
        private int _previousDistanceFromFirstCellToTop;
        /// <summary>
        /// Stays empty until a checkout or hold succeeds; if both succeed, the later one overwrites
        /// the value.
        /// </summary>
        private string _actionPerformed = string.Empty;
        /// <summary>
        /// Set only by OnActivityResult after an authenticated return from sign-in, and cleared by
        /// OnResume when it acts on it.
        /// </summary>
        private bool _shouldCheckoutOnResume;
        private bool _shouldPlaceHoldOnResume;

        protected override int LayoutResource => Resource.Layout.activity_bibresult_detail;

        /// <summary>
        /// Title is assigned before base.OnCreate, which may read it when setting up the drawer
        /// layout.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.results_screen_name);
            base.OnCreate(savedInstanceState);

            // Without a connection the screen closes immediately; no views are looked up, so
            // nothing later in this method may run.
            if (IsConnected == false)
            {
                Finish();
                return;
            }

            // Depends on the caller putting SelectedBib JSON in the intent extras.
            _viewModel.SelectedBib = GetSelectedBib();
            _bibCopiesListView = FindViewById<ListView>(Resource.Id.bibCopiesList);
            _bibNameTextView = FindViewById<TextView>(Resource.Id.bibNameTextView);
            _bibAuthorTextView = FindViewById<TextView>(Resource.Id.bibAuthorTextView);
            _bibPublisherTextView = FindViewById<TextView>(Resource.Id.bibPublisherTextView);
            _bibTypeAndAvailabilityTextView = FindViewById<TextView>(Resource.Id.bibTypeAndAvailabilityTextView);
            _bibDetailTextView = FindViewById<TextView>(Resource.Id.bibDetailTextView);
            _bibHoldsTextView = FindViewById<TextView>(Resource.Id.bibHoldsTextView);
            _bibIsbnTextView = FindViewById<TextView>(Resource.Id.bibIsbnTextView);
            _bibEditionTextView = FindViewById<TextView>(Resource.Id.bibEditionTextView);
            _bibTypeImageView = FindViewById<ImageView>(Resource.Id.bibTypeImageView);
            _sampleButton = FindViewById<Button>(Resource.Id.sampleButton);
            _checkoutButton = FindViewById<Button>(Resource.Id.checkoutButton);
            _placeHoldButton = FindViewById<Button>(Resource.Id.placeHoldButton);
            _bibImageView = FindViewById<ImageViewAsync>(Resource.Id.bibIsbnImageView);
            _eVendorLogoImageView = FindViewById<ImageViewAsync>(Resource.Id.eVendorLogoImageView);
            _availabilityTextView = FindViewById<TextView>(Resource.Id.availabilityTextView);
            _bibSeriesTextView = FindViewById<TextView>(Resource.Id.bibSeriesTextView);
            _copiesTitleBar = FindViewById<LinearLayout>(Resource.Id.copiesTitleBar);
            // Hidden up front, so they stay hidden if the record fetch below fails and OnCreate
            // returns early.
            _copiesTitleBar.Visibility = ViewStates.Gone;
            _bibDetailLinearLayoutCollapse = FindViewById<LinearLayout>(Resource.Id.bibDetailLinearLayoutCollapse);
            _noCopiesTextView = FindViewById<TextView>(Resource.Id.noCopiesTextView);

            _availabilityTextView.Visibility = ViewStates.Gone;

            // Each exit path after this call, failed fetch or full load, calls HideLoading, so the
            // indicator cannot be left showing.
            MsgHelper.ShowLoading();
            // On failure the method hides the loading indicator and returns with the UI not
            // populated.
            if (!await _viewModel.GetRecordCommand(_viewModel.SelectedBib.RecordNumber))
            {
                MsgHelper.HideLoading();
                return;
            }

            // Runs only after GetRecordCommand reports success, so LoadUserInterface can rely on
            // the fetched record data.
            await LoadUserInterface();
            MsgHelper.HideLoading();
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            // OnUnsubscribe detaches exactly this set of handlers; keep the two lists matching, or
            // a handler left attached may fire twice after the next subscribe.
            _bibCopiesListView.ItemClick += BibCopiesListView_ItemClick;
            _bibCopiesListView.Scroll += BibCopiesListView_Scroll;
            _sampleButton.Click += SampleButton_Click;
            _checkoutButton.Click += CheckoutButton_Click;
            _placeHoldButton.Click += PlaceHoldButton_Click;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _bibCopiesListView.ItemClick -= BibCopiesListView_ItemClick;
            _bibCopiesListView.Scroll -= BibCopiesListView_Scroll;
            _sampleButton.Click -= SampleButton_Click;
            _checkoutButton.Click -= CheckoutButton_Click;
            _placeHoldButton.Click -= PlaceHoldButton_Click;
        }

        /// <summary>
        /// async void override; the hold started here is not awaited by Android.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum]Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Back from a child without a result intent carries nothing to act on.
            if (data == null)
            {
                return;
            }

            // Read before the result code is checked, because both the Ok branch and the Canceled
            // branch need it.
            string fromScreen = data.GetStringExtra("FromScreen");
            if (resultCode == Result.Ok)
            {
                // Defaults to false when the extra is absent, so a sign-in return without the flag
                // never queues a retry.
                bool isAuthenticated = data.GetBooleanExtra("Authenticated", false);

                // A returned record replaces SelectedBib so the retried action uses the state the
                // sign-in screen passed back.
                var selectedBibJson = data?.GetStringExtra("ReturnValue");
                // A missing or blank value leaves the current SelectedBib in place.
                if (!string.IsNullOrWhiteSpace(selectedBibJson))
                {
                    _viewModel.SelectedBib = JsonConvert.DeserializeObject<BibliographicRecord>(selectedBibJson);
                }

                // A picked pickup location is saved as the default, then the hold is retried with
                // the second argument true.
                if (data.GetStringExtra("location") != null && fromScreen == "PickLocationActivity")
                {
                    // Logged before the JSON is parsed, so the change is counted even when the
                    // location deserializes to null and no hold is placed.
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "pickup_location_changed"), "action");
                    var location = JsonConvert.DeserializeObject<Location>(data.GetStringExtra("location"));
                    if (location != null)
                    {
                        // The location is saved before the hold call, so it persists even if the
                        // hold fails or the user is not authenticated.
                        AppSettingsManager.AddDefaultLocation(location);
                        // Runs on a worker thread, so PlaceHoldActionHandler may execute off the
                        // UI thread.
                        await Task.Run(async () =>
                        {
                            // Run through Task.Run and awaited inside this async void method, so
                            // an exception here is not caught by any caller.
                            await _viewModel.PlaceHold(_viewModel.SelectedBib, PlaceHoldActionHandler, true, false, null);
                        });
                    }
                }
                else if (fromScreen == "LibrarySignInActivity" && isAuthenticated == true)
                {
                    // Only the two sign-in request codes queue an action; any other request code
                    // returns from sign-in without effect.
                    if (requestCode == (int)RequestedCodes.SignInForCheckout)
                    {
                        _shouldCheckoutOnResume = true;
                    }
                    else if (requestCode == (int)RequestedCodes.SignInForPlaceOnHold)
                    {
                        _shouldPlaceHoldOnResume = true;
                    }
                }
            }
            else if (resultCode == Result.Canceled && fromScreen == "PickLocationActivity")
            {
                // Only a cancel from PickLocationActivity is logged; cancels from other screens
                // are ignored.
                SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "change_pickup_location_failed"), "action");
            }
        }

        /// <summary>
        /// Flags are cleared before awaiting so a second resume during the call cannot repeat the
        /// checkout or hold. Only one of the two runs per resume.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            // Checkout wins when both flags are set. For example, if both are true, the first
            // resume runs the checkout and leaves the hold flag set, so the hold runs on the next
            // resume.
            if (_shouldCheckoutOnResume)
            {
                _shouldCheckoutOnResume = false;
                await CheckoutItem();
            }
            else if (_shouldPlaceHoldOnResume)
            {
                _shouldPlaceHoldOnResume = false;
                await PlaceHoldItem();
            }
        }

        /// <summary>
        /// Hide is used when the record is not requestable; None is the default before copies load.
        /// </summary>
        private enum ExtraItems
        {
            None,
            Copies,
            ExternalLinks,
            /// <summary>
            /// No member of this enum is referenced anywhere in the code shown except through the
            /// _extraItemsMode field.
            /// </summary>
            Hide
        }
    }
}
