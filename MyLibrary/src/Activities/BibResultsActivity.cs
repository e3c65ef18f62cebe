/*
 * Shows the library records that match one ISBN, with tabs that filter them by material category
 * and let the user place a hold, check out or open a record's details. OnCreate builds the view
 * model and awaits InitializeView, which reads the ISBN from the intent and runs the first search;
 * GetSearchResults fetches every record, copies it into _allBibRecords, filters it into
 * _filteredBibRecords and binds a new adapter. Hold and checkout calls report back through
 * PlaceHoldActionHandler and CheckoutActionHandler, which update the view model's record and
 * search again. When sign-in is needed, OnActivityResult sets a flag and OnResume retries the
 * action with the stored _selectedBib.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using FFImageLoading.Views;
using Google.Android.Material.Tabs;
using MyLibrary.Adapters;
using MyLibrary.Enums;
using MyLibrary.Extensions;
using MyLibrary.Factories;
using MyLibrary.Helpers;
using MyLibrary.Listeners;
using MyLibrary.ViewModels;
using Newtonsoft.Json;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;

#endregion

namespace MyLibrary.Activities
{
    [Activity(ConfigurationChanges = ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Portrait)]
    public class BibResultsActivity : BaseDrawerActivity, IDialogInterfaceOnKeyListener
    {
        private const string ResultsSectionAnalyticsName = "results";
        /// <summary>
        /// Resolved from the dependency container once, when the activity is constructed, and used
        /// to load the cover image after each successful search.
        /// </summary>
        private readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();

        private BookResultsViewModel _viewModel;
        private CustomOnScrollListener _resultsOnScrollListener;

        private ListView _bookResultsListView;

        private TextView _bibNameTextView;
        private TextView _bibAuthorTextView;
        private TextView _noResultTextView;
        private ImageViewAsync _bibImageView;
        private string _selectedTabTag;
        /// <summary>
        /// The record the next hold, checkout or sign-in round trip works on. It starts as an empty
        /// record and is replaced by PlaceHoldItem, CheckoutItem or a ReturnValue coming back in
        /// OnActivityResult.
        /// </summary>
        private Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord _selectedBib = new Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord();
        private BibResultListAdapter _bibResultsAdapter;
        /// <summary>
        /// Holds a JSON copy of the view model's records, made by AllBibRecords. Flags changed on
        /// _viewModel.BibRecords only reach this list on the next GetSearchResults.
        /// </summary>
        private ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord> _allBibRecords = new ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>();
        /// <summary>
        /// Holds the records the adapter is bound to. StartBibDetailActivity indexes into it by
        /// list position, so it must stay the same collection the current adapter was built with.
        /// </summary>
        private ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord> _filteredBibRecords = new ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>();
        private string _isbnNumber;
        /// <summary>
        /// Set in OnActivityResult after a successful sign-in and consumed once by OnResume.
        /// </summary>
        private bool _shouldCheckoutOnResume = false;
        private bool _shouldPlaceHoldOnResume = false;

        #region Event Handler Declarations
        #endregion

        #region LifeCycle Overrides
        protected override int LayoutResource => Resource.Layout.activity_book_results;
        #endregion

        #region Getters Region

        public override string GetAnalyticsScreenName()
        {
            return "ISBN Search Results";
        }
        #endregion

        #region LifeCycle Overrides

        /// <summary>
        /// The async void override lets the first search finish after OnCreate returns. Any
        /// exception from InitializeView is raised on the UI context, not to the caller.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _viewModel = new BookResultsViewModel();

            await InitializeView();
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();
            // The handler is attached here, so it depends on _bookResultsListView having been
            // found in InitializeView before subscription happens.
            _bookResultsListView.ItemClick += BookResultsListView_ItemClick;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            // The listener is only created in InitializeView, so this guards the case where
            // unsubscribe runs before that.
            if (_resultsOnScrollListener != null)
            {
                _resultsOnScrollListener.ScrollDownStartedCallback -= OnScrollDownStartedHandler;
            }

            _bookResultsListView.ItemClick -= BookResultsListView_ItemClick;
        }
        #endregion

        #region Helper Methods

        private async Task InitializeView()
        {
            _bookResultsListView = FindViewById<ListView>(Resource.Id.bookResultsListView);
            _bibNameTextView = FindViewById<TextView>(Resource.Id.bibNameTextView);
            _bibAuthorTextView = FindViewById<TextView>(Resource.Id.bibAuthorTextView);
            _bibImageView = FindViewById<ImageViewAsync>(Resource.Id.bibImageView);
            _noResultTextView = FindViewById<TextView>(Resource.Id.noResultTextView);
            // When the adapter is null or empty, the list shows the no-result text instead of
            // rows.
            _bookResultsListView.EmptyView = _noResultTextView;
            // Kept invisible until the first search finishes, so an empty list does not flash the
            // no-result text.
            _bookResultsListView.Visibility = ViewStates.Invisible;

            //populate tab layout for collection selection
            AddCenteredTabBar();

            _bookResultsListView.Adapter = null;

            _resultsOnScrollListener = new CustomOnScrollListener
            {
                ObservableListView = _bookResultsListView,
                ScrollDownStartedCallback = OnScrollDownStartedHandler
            };
            _bookResultsListView.SetOnScrollListener(_resultsOnScrollListener);

            // The ISBN is stored raw. Hyphens are only stripped for the search call, while the
            // cover lookup receives it as given.
            _isbnNumber = GetStringFromIntent("IsbnNumber");

            // Without a connection the activity closes before any search is made, so
            // _selectedTabTag and the adapter stay unset.
            if (!IsConnected)
            {
                Finish();
                return;
            }

            // => make api call
            await GetSearchResults("all", true);
            // Set only after the first fetch. A tab selected before it finishes has already
            // written its own tag, which this line then overwrites with "all".
            _selectedTabTag = "all";
            _bookResultsListView.Visibility = ViewStates.Visible;
        }
        public async Task PlaceHoldItem(Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord selectedBib)
        {
            // Stored so that PlaceHoldActionHandler, OnHoldSuccess and a sign-in retry all act on
            // the same record.
            _selectedBib = selectedBib;
            // Set before each hold so the view model reports hold events under this screen's name.
            _viewModel.AnalyticsScreenName = GetAnalyticsScreenName();
            await _viewModel.PlaceHold(_selectedBib, PlaceHoldActionHandler, false, false); 
        }

        /// <summary>
        /// A JSON round trip that yields a new collection with new record objects. Changes to the
        /// view model's records after this call do not show in the returned list.
        /// </summary>
        private ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord> AllBibRecords()
        {
            var modelAsString = Newtonsoft.Json.JsonConvert.SerializeObject(_viewModel.BibRecords);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>>(modelAsString);
        }

        /// <summary>
        /// Matches MaterialCategory exactly and is case-sensitive, so "Books" or "ebook" fall out
        /// of every filtered tab. "all" shares the _allBibRecords instance instead of copying it.
        /// An unknown tag leaves _filteredBibRecords as it was.
        /// </summary>
        private void SetFilteredBibRecords(string selectedFilter)
        {
            switch (selectedFilter)
            {
                case "all":
                    _filteredBibRecords = _allBibRecords;
                    break;
                case "books":
                    _filteredBibRecords = new ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>(_allBibRecords.Where(r => r.MaterialCategory == "Book"));
                    break;
                case "ebooks":
                    _filteredBibRecords = new ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>(_allBibRecords.Where(r => r.MaterialCategory == "eBook"));
                    break;
                case "audio":
                    _filteredBibRecords = new ObservableCollection<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>(_allBibRecords.Where(r => r.MaterialCategory == "Audio"));
                    break;
            }
        }

        private async Task GetSearchResults(string selectedFilter, bool forceRefresh = false)
        {
            // Hyphens are stripped before the lookup, so "978-0-13-468599-1" is sent as
            // "9780134685991". Every tab change calls this again and refetches all records, which
            // are then filtered here.
            var response = await _viewModel.SearchCommand(_isbnNumber.Replace("-", string.Empty), "all");

            // On success the whole list is rebuilt: header text, cover, filter and a new adapter
            // whose callbacks route row actions back to this activity.
            if (response)
            {
                _allBibRecords = AllBibRecords();
                _bibNameTextView.Text = _viewModel.BibliographicInformation.Title;
                _bibAuthorTextView.Text = _viewModel.BibliographicInformation.Author;
                // The cover callback is OnSuccess; OnError is not passed here.
                _bookjaketsHelper.LoadBookjaket(_isbnNumber, _bibImageView, OnSuccess);
                SetFilteredBibRecords(selectedFilter);
                // A new adapter is created on every search rather than updating the old one, so
                // _bibResultsAdapter always refers to the latest filtered list.
                _bibResultsAdapter = new BibResultListAdapter(this, _filteredBibRecords)
                {
                    BibOnResultClick = (position) =>
                    {
                        StartBibDetailActivity(position);
                    },
                    BibOnPlaceHoldClick = async (bibRecord) =>
                    {
                        await PlaceHoldItem(bibRecord);
                    },
                    BibOnCheckoutClick = async (bibRecord) =>
                    {
                        await CheckoutItem(bibRecord);
                    }
                };
                _bookResultsListView.Adapter = _bibResultsAdapter;
            }
            else
            {
                // Alert Failure
                AlertFactory.GetAlert(this, GetString(Resource.String.msg_alert_network_title_error), _viewModel.LastException?.Message ?? GetString(Resource.String.error_message_something_went_wrong),
                    GetString(Resource.String.alert_ok_button_title), AlertOkButton_Click).Show();
                // The alert's OK button calls AlertOkButton_Click, which closes the activity, so a
                // failed search always ends the screen once the user confirms.
                MsgHelper.HideLoading();
            }
        }
        #endregion

        #region Action Handlers

        /// <summary>
        /// Hides the base member with new. It closes the activity on Back and returns true for
        /// every key, so no key is passed on to the dialog.
        /// </summary>
        public new bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                Finish();
            }
            return true;
        }

        private void AlertOkButton_Click(object sender, DialogClickEventArgs e)
        {
            Finish();
        }

        private void BookResultsListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            StartBibDetailActivity(e.Position);
        }

        public void StartBibDetailActivity(int position)
        {
           // Resets the adapter's open rows before leaving for the detail screen.
           _bibResultsAdapter.CloseAllItems();
            

                // The position comes from the list or the adapter and indexes the filtered list.
                // For example, on the "books" tab, position 0 is the first Book record, not the
                // first record overall.
                var selectedRecord = _filteredBibRecords[position];
             

            if (selectedRecord != null)
            {
                var selectedBibAsString = JsonConvert.SerializeObject(selectedRecord);
                SendAnalytics("ML_ISBN_SEARCH", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "isbn_details"), "action");
                SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "table_row", "entry"), "source");
                var intent = new Intent(this, typeof(BibResultDetailActivity));
                // The detail screen gets the record as JSON. Request code 0 is not checked on
                // return; OnActivityResult matches on the FromScreen extra instead.
                intent.PutExtra("SelectedBib", selectedBibAsString);
         
                    StartActivityForResult(intent, 0);
            
            }
        }

        private void AddCenteredTabBar()
        {
            var tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);

            // Clears any tabs so the four tabs are always built fresh, in the order all, books,
            // ebooks, audio.
            tabLayout.RemoveAllTabs();

            tabLayout.AddTab(tabLayout.NewTab().SetText(Resources.GetString(Resource.String.all).ToUpper())
                .SetTag("all"));
            tabLayout.AddTab(tabLayout.NewTab().SetText(Resources.GetString(Resource.String.books).ToUpper())
                .SetTag("books"));
            tabLayout.AddTab(tabLayout.NewTab().SetText(Resources.GetString(Resource.String.ebooks).ToUpper())
                .SetTag("ebooks"));
            tabLayout.AddTab(tabLayout.NewTab().SetText(Resources.GetString(Resource.String.audio).ToUpper())
                .SetTag("audio"));

            // Each tab's Tag is the filter key passed to SetFilteredBibRecords.
            tabLayout.TabSelected += async (sender, e) =>
            {
                //empty the listview
                _bookResultsListView.Adapter = null;
                _selectedTabTag = (string)e.Tab.Tag;
                if (e?.Tab?.Text != null)
                { 
                    SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", e.Tab.Text), "source");
                }
                // Each tab change searches the server again instead of refiltering _allBibRecords.
                await GetSearchResults(_selectedTabTag);
            };
        }

        public void OnError()
        {
            _bibImageView.SetImageResource(Resource.Drawable.ic_nocover_placeholder);
        }

        public void OnSuccess()
        {
            // The drawable's intrinsic size decides whether a real cover was loaded.
            var image = _bibImageView.Drawable;
            var width = image.IntrinsicWidth;
            var height = image.IntrinsicHeight;

            // A tiny image is treated as no cover. For example, a 1×1 image returned for an
            // unknown ISBN gives width 1 ≤ 10, so the placeholder is shown.
            if (height <= 10 || width <= 10)
            {
                _bibImageView.SetImageResource(Resource.Drawable.ic_nocover_placeholder);
            }
        }
        #endregion

        /// <summary>
        /// OnActivityResult only raises the flags, and the retry happens here once the activity is
        /// back in front.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            // Checkout is checked first and returns early, so if both flags are set the hold waits
            // for the next resume.
            if (_shouldCheckoutOnResume)
            {
                _shouldCheckoutOnResume = false;
                await CheckoutItem(_selectedBib);
                return;
            }

            if (_shouldPlaceHoldOnResume)
            {
                _shouldPlaceHoldOnResume = false;

                await PlaceHoldItem(_selectedBib);
            }
        }

        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // FromScreen tells which activity returned, because the request code alone is not
            // checked for the location or detail results.
            var fromScreen = data?.GetStringExtra("FromScreen") ?? string.Empty;


            if (resultCode == Result.Ok && data != null)
            {
                var isAuthenticated = data.GetBooleanExtra("Authenticated", false);
                // When present, the returned record replaces _selectedBib, so a retry after
                // sign-in uses the record the sign-in screen handed back.
                var selectedBibRecord = data?.GetStringExtra("ReturnValue");
                if (!string.IsNullOrWhiteSpace(selectedBibRecord))
                {
                    _selectedBib = JsonConvert.DeserializeObject<Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord>(selectedBibRecord);
                }

                // This compares against the literal "PickLocationActivity", while the cancel
                // branch below uses nameof.
                if (data.GetStringExtra("location") != null && fromScreen == "PickLocationActivity")
                {
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "pickup_location_changed"), "action");
                    var location = JsonConvert.DeserializeObject<Location>(data.GetStringExtra("location"));
                    // The chosen location is stored as the default before the hold is placed
                    // again. The true third argument differs from PlaceHoldItem's call.
                    AppSettingsManager.AddDefaultLocation(location);
                    // The hold runs on a thread-pool thread, so PlaceHoldActionHandler may be
                    // called off the UI thread. That is why its follow-ups use RunOnUiThread.
                    await Task.Run(async () =>
                    {
                        await _viewModel.PlaceHold(_selectedBib, PlaceHoldActionHandler, true, false); 
                    });
                }
                else if (fromScreen == nameof(LibrarySignInActivity) && isAuthenticated)
                {
                    if (requestCode == (int)RequestedCodes.SignInForCheckout)
                    {
                        _shouldCheckoutOnResume = true;
                    }
                    else if (requestCode == (int)RequestedCodes.SignInForPlaceOnHold)
                    {
                        _shouldPlaceHoldOnResume = true;
                    }
                }
                else if (fromScreen == nameof(BibResultDetailActivity))
                {
                    var action = data.GetStringExtra("Action");
                    // A missing BibRecordNumber extra falls back to 0 and then matches only a
                    // record whose RecordNumber is 0.
                    var recordNumber = data.GetIntExtra("BibRecordNumber", 0);

                    if (!string.IsNullOrWhiteSpace(action))
                    {
                        var bib = _viewModel.BibRecords.FirstOrDefault(bib => bib.RecordNumber == recordNumber);
                        if (bib != null)
                        {
                            // The flags are only ever turned on here. For example, with action
                            // "check_out" IsOnHold stays as it was and IsCheckedOut becomes true.
                            bib.IsOnHold = action == "place_hold" || bib.IsOnHold;
                            bib.IsCheckedOut = action == "check_out" || bib.IsCheckedOut;
                        }

                        // The new search copies the updated view model records back into the list.
                        await GetSearchResults(_selectedTabTag);

                        MsgHelper.HideLoading();
                    }
                }
                else
                {
                    MsgHelper.HideLoading();
                }
            }
            else if (resultCode == Result.Canceled)
            {
                if (fromScreen == nameof(PickLocationActivity))
                {
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "change_pickup_location_failed"), "action");
                }

                MsgHelper.HideLoading();
            }
            else
            {
                MsgHelper.HideLoading();
            }
        }

        /// <summary>
        /// Any ActionResult value other than the three handled does nothing.
        /// </summary>
        private void PlaceHoldActionHandler(ActionResult result)
        {
            switch (result)
            {
                case ActionResult.Success:
                    OnHoldSuccess();
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "hold_placed"), "action");
                    break;
                case ActionResult.Faild:
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "place_hold_failed"), "action");
                    break;
                case ActionResult.UserNotAuthenticated:
                    // Opens sign-in with the SignInForPlaceOnHold request code, so a successful
                    // sign-in later sets _shouldPlaceHoldOnResume.
                    OnUserNotAuthenticatedForHold();
                    SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "place_hold_failed"), "action");
                    break;
            }
        }

        private void OnUserNotAuthenticatedForCheckout()
        {
            // Runs on the UI thread because the view model may call the handler from a background
            // thread.
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(LibrarySignInActivity));
                // Only the checkout sign-in intent carries this ReturnKey extra.
                intent.PutExtra("ReturnKey", "SelectedBib");
                GoToSignInActivity(intent, Resource.String.sign_in_to_checkout, (int)RequestedCodes.SignInForCheckout);
            });
        }

        /// <summary>
        /// async void, so CheckoutActionHandler does not wait for the refresh to finish.
        /// </summary>
        private async void OnCheckoutSuccess()
        {
            // First throws InvalidOperationException when no view model record has the selected
            // RecordNumber.
            var bib = _viewModel.BibRecords.First(bib => bib.RecordNumber == _selectedBib.RecordNumber);
            bib.IsCheckedOut = true;
            await GetSearchResults(_selectedTabTag);
            // Notifies the adapter that GetSearchResults just created and bound.
            _bibResultsAdapter.NotifyDataSetChanged();
        }

        private void OnUserNotAuthenticatedForHold()
        {
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(LibrarySignInActivity));
                GoToSignInActivity(intent, Resource.String.sign_in_to_place_hold, (int)RequestedCodes.SignInForPlaceOnHold);
            });
        }

        private void GoToSignInActivity(Intent intent, int warningMessageResourceId, int requestedCode)
        {
            // The selected record goes out as ReturnValue so that OnActivityResult can restore it
            // into _selectedBib after sign-in.
            var selectedBibString = JsonConvert.SerializeObject(_selectedBib);
            intent.PutExtra("ShowSkipButton", false);
            intent.PutExtra("WarningMessage", GetString(warningMessageResourceId));
            // These extras ask the sign-in screen to return here. OnActivityResult checks
            // FromScreen against nameof(LibrarySignInActivity) and the Authenticated extra.
            intent.PutExtra("ReturnToSomeScreen", true);
            intent.PutExtra("ReturnToScreen", nameof(BibResultsActivity));
            intent.PutExtra("ReturnValue", selectedBibString);

            StartActivityForResult(intent, requestedCode);
        }

        private void OnHoldSuccess()
        {
            // Changes the view model's record, not the copied lists. The refresh below is what
            // brings IsOnHold into the adapter.
            var bib = _viewModel.BibRecords.First(bib => bib.RecordNumber == _selectedBib.RecordNumber);
            bib.IsOnHold = true;
            // Marshalled to the UI thread because this can run from the Task.Run hold path in
            // OnActivityResult.
            RunOnUiThread(async () =>
            {
                await GetSearchResults(_selectedTabTag);
            });
        }
        public async Task CheckoutItem(Innovative.MyLibrary.Domain.Model.Services.BibliographicRecord selectedBib)
        {
            // Stored so OnCheckoutSuccess and the sign-in retry in OnResume can find this record.
            _selectedBib = selectedBib; 
            await _viewModel.CheckoutBook(_selectedBib, CheckoutActionHandler);
        }

        private void CheckoutActionHandler(ActionResult result)
        {
            switch (result)
            {
                case ActionResult.Success:
                    OnCheckoutSuccess();
                    SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "checked_out"), "action");
                    break;
                case ActionResult.Faild:
                    SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "checkout_failed"), "action");
                    break;
                case ActionResult.UserNotAuthenticated:
                    // Opens sign-in with the SignInForCheckout request code, which leads to
                    // _shouldCheckoutOnResume and a retry in OnResume.
                    OnUserNotAuthenticatedForCheckout();
                    SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "checkout_failed"), "action");
                    break;
            }
        }
        /// <summary>
        /// Wired through the CustomOnScrollListener created in InitializeView, and detached in
        /// OnUnsubscribe.
        /// </summary>
        private void OnScrollDownStartedHandler()
        {
            SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "SCROLL_DOWN_ACTION", ResultsSectionAnalyticsName), "source");
        }
    }
}
