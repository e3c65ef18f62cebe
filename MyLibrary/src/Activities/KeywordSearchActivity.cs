/*
 * Runs a keyword catalog search on an Android screen, shows the results as a paged list with an
 * optional format filter, and lets the user check out or place holds on records. OnCreate wires
 * the views, prefills the keyword from the starting intent, builds the filter list and calls
 * Search, which resets paging and hands off to SearchResults to query the view model and either
 * rebuild or extend the list. Checkout and hold requests go through the book view model with
 * callbacks; when the user is not signed in, a sign-in screen is opened, OnActivityResult records
 * which action to retry, and OnResume retries it on the record held in _selectedBib. Search,
 * paging and the not-found message share _keyword, _matTypeCode and _page. Back and up navigation
 * return the typed keyword to the caller.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MyLibrary.Adapters;
using MyLibrary.Enums;
using Autofac;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Core.Content;

namespace MyLibrary.Activities
{
    /// <summary>
    /// Portrait only; with ConfigChanges.Locale the activity is not recreated on a locale change,
    /// so fields and list state survive it.
    /// </summary>
    [Activity(Label = "KeywordSearchActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class KeywordSearchActivity : BaseDrawerActivity
    {
        private Button _searchButton;
        private EditText _keywordSearchEditText;
        private ImageView _clearSearchTextImageView;
        private ImageView _keywordSearchFilterIndicator;
        private ListView _keywordSearchResultsListView;

        private KeywordSearchResultsListAdapter _keywordSearchResultsAdapter;
        private KeywordSearchFilterAdapter _keywordSearchFilterAdapter;
        private TextView _keywordSearchLabel;
        private TextView _keywordSearchTotalCount;
        private TextView _couldNotFindTextView;
        private TextView _keywordSearchFilterGroup;
        private TextView _trySelectOtherFormat;
        private ListView _keywordSearchFilterListView;
        private LinearLayout _keywordSearchNotFoundLayout;
        private FrameLayout _keywordSearchBlockout;
        /// <summary>
        /// Resolved from the container when the activity is constructed; it performs the checkout
        /// and hold calls and reports back through the handler callbacks.
        /// </summary>
        private readonly BookViewModel _bookViewModel = DependencyContainer.Container.Resolve<BookViewModel>();
        /// <summary>
        /// Backing list for the results adapter: a new search replaces it with a new collection,
        /// while paging appends to it in place.
        /// </summary>
        private ObservableCollection<BibliographicRecord> _keywordSearchRecords = new ObservableCollection<BibliographicRecord>();

        /// <summary>
        /// Record most recently opened, checked out or held; it is carried through the sign-in and
        /// detail screens as JSON and read again in OnActivityResult, OnResume and
        /// HandleItemsChange.
        /// </summary>
        private BibliographicRecord _selectedBib = null;
        private LinearLayout _keywordSearchHeader;

        internal readonly KeywordSearchResultsViewModel ViewModel = new KeywordSearchResultsViewModel();

        /// <summary>
        /// Filter entries shown in the filter list; index 0 is always the added all-formats entry
        /// with an empty Code.
        /// </summary>
        private List<MaterialTypeMapApiModel> _ownMaterialTypes;
        private string _couldNotFindDefaultText;
        /// <summary>
        /// Keyword of the current search, reused by DoShowMore for later pages and by the not-found
        /// message.
        /// </summary>
        private string _keyword;
        /// <summary>
        /// Material type code sent with each search; an empty string means no format filter.
        /// </summary>
        private string _matTypeCode = "";
        /// <summary>
        /// Zero-based page index: Search resets it to 0 and DoShowMore increments it before each
        /// extra page.
        /// </summary>
        private int _page;

        /// <summary>
        /// Set in OnActivityResult after a sign-in returns and consumed once in OnResume, so the
        /// retried action runs after the activity is active again.
        /// </summary>
        private bool _shouldCheckoutOnResume;
        private bool _shouldPlaceHoldOnResume;

        public override string GetAnalyticsScreenName() => "Keyword Search Results";

        private bool _filterExpanded;
        /// <summary>
        /// The setter keeps the filter list visibility and the header chevron in step: expanded
        /// shows the list with an up chevron, collapsed hides it with a down chevron.
        /// </summary>
        private bool FilterExpanded
        {
            get => _filterExpanded;
            set
            {
                _filterExpanded = value;
                _keywordSearchFilterListView.Visibility = value
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                _keywordSearchFilterIndicator.SetImageResource(value
                    ? Resource.Drawable.chevron_up
                    : Resource.Drawable.chevron_down);
            }
        }

        protected override int LayoutResource => Resource.Layout.KeywordSearchPage;

        /// <summary>
        /// Views must be looked up before any of the helper calls below, since each of them touches
        /// view fields.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            UpdateTitle();

            _searchButton = FindViewById<Button>(Resource.Id.searchButton);
            _keywordSearchEditText = FindViewById<EditText>(Resource.Id.keywordSearchEditText);
            _clearSearchTextImageView = FindViewById<ImageView>(Resource.Id.clearSearchTextImageView);
            _keywordSearchFilterIndicator = FindViewById<ImageView>(Resource.Id.keywordSearchFilterIndicator);
            _keywordSearchResultsListView = FindViewById<ListView>(Resource.Id.keywordSearchResultsListView);
            _keywordSearchLabel = FindViewById<TextView>(Resource.Id.keywordSearchLabel);
            _keywordSearchFilterListView = FindViewById<ListView>(Resource.Id.keywordSearchFilterListView);
            _keywordSearchNotFoundLayout = FindViewById<LinearLayout>(Resource.Id.keywordSearchNotFoundLayout);
            _couldNotFindTextView = FindViewById<TextView>(Resource.Id.couldNotFindTextView);
            _keywordSearchFilterGroup = FindViewById<TextView>(Resource.Id.keywordSearchFilterGroup);
            _keywordSearchBlockout = FindViewById<FrameLayout>(Resource.Id.keywordSearchBlockout);
            _keywordSearchHeader = FindViewById<LinearLayout>(Resource.Id.keywordSearchHeader);
            _trySelectOtherFormat = FindViewById<TextView>(Resource.Id.trySelectOtherFormat);
            _keywordSearchTotalCount = FindViewById<TextView>(Resource.Id.keywordSearchTotalCount);

            _couldNotFindDefaultText = GetString(Resource.String.keyword_search_couldNotFind);
            _keywordSearchEditText.Text = GetStringFromIntent("Keyword");

            // At this point the filter adapter and material types are still null, so the reset to
            // index 0 inside returns early; only the button and clear-icon state are updated.
            SearchFieldChanged();
            CollapseSearchElements();
            HideKeywordSearchResultElements();
            SetupFilterList();

            // Called with no override, so the count shown before results arrive comes from the
            // view model's current TotalCount.
            await Search();

        }

        /// <summary>
        /// Each handler added here has a matching removal in OnUnsubscribe using the same method,
        /// so a new subscription must be added to both.
        /// </summary>
        protected override void OnSubscribe()
        {
            base.OnSubscribe();
            _keywordSearchEditText.TextChanged += OnSearchTextChanged;
            _searchButton.Click += OnSearchButtonClicked;
            _clearSearchTextImageView.Click += OnClearSearchTextImageViewClicked;
            _keywordSearchEditText.FocusChange += KeywordSearchEditText_FocusChange;
            _keywordSearchEditText.EditorAction += OnSearchButtonFromKeyboardClicked;
            _keywordSearchResultsListView.ItemClick += OnResultRecordClicked;
            _keywordSearchFilterListView.ItemClick += _keywordSearchFilterListView_ItemClick;
            _keywordSearchHeader.Click += KeywordSearchHeaderOnClick;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();
            _keywordSearchEditText.TextChanged -= OnSearchTextChanged;
            _searchButton.Click -= OnSearchButtonClicked;
            _clearSearchTextImageView.Click -= OnClearSearchTextImageViewClicked;
            _keywordSearchEditText.FocusChange -= KeywordSearchEditText_FocusChange;
            _keywordSearchEditText.EditorAction -= OnSearchButtonFromKeyboardClicked;
            _keywordSearchResultsListView.ItemClick -= OnResultRecordClicked;
            _keywordSearchFilterListView.ItemClick -= _keywordSearchFilterListView_ItemClick;
            _keywordSearchHeader.Click -= KeywordSearchHeaderOnClick;
        }

        /// <summary>
        /// Stores the record first so that the success and sign-in paths, which run later through
        /// the callback, know which record they concern.
        /// </summary>
        public async Task Checkout(BibliographicRecord bibResult)
        {
            _selectedBib = bibResult;
            await _bookViewModel.CheckoutBook(bibResult, CheckoutActionHandler);
        }

        /// <summary>
        /// Success marks _selectedBib checked out and refreshes the list; UserNotAuthenticated
        /// opens sign-in so OnResume can retry; Faild only logs analytics. Any other value does
        /// nothing.
        /// </summary>
        private void CheckoutActionHandler(ActionResult result)
        {
            switch (result)
            {
                case ActionResult.Success: OnCheckoutSuccess();
                    SendAnalytics("ML_CHECKOUTS", $"[{GetAnalyticsScreenName()}].[checked_out]", "action");
                    break;
                case ActionResult.Faild:
                    SendAnalytics("ML_CHECKOUTS", $"[{GetAnalyticsScreenName()}].[checkout_failed]", "action");
                    break;
                case ActionResult.UserNotAuthenticated: OnUserNotAuthenticatedForCheckout();
                    SendAnalytics("ML_CHECKOUTS", $"[{GetAnalyticsScreenName()}].[checkout_failed]", "action");
                    break;
            }
        }

        /// <summary>
        /// Same pattern as Checkout, but also passes this screen's analytics name to the view model
        /// before the call.
        /// </summary>
        public async Task PlaceOnHold(BibliographicRecord bibResult)
        {
            _selectedBib = bibResult;
            _bookViewModel.AnalyticsScreenName = GetAnalyticsScreenName();
            await _bookViewModel.PlaceHold(bibResult, PlaceHoldActionHandler);
        }

        /// <summary>
        /// Analytics is sent before the bounds check, so a click on a position past the records
        /// still logs an event.
        /// </summary>
        public void StartBibDetailActivity(int position)
        {
            SendAnalytics("ML_KEYWORD_SEARCH", $"[{GetAnalyticsScreenName()}].[keyword_details]", "action");

            // A position equal to or past the record count has no record behind it and opens
            // nothing.
            if (position >= _keywordSearchRecords.Count)
                return;
            _keywordSearchResultsAdapter.CloseAllItems();

            _selectedBib = _keywordSearchRecords[position];
            if (_selectedBib != null)
            {
                // The record goes to the detail screen as a JSON string; changes come back through
                // OnActivityResult under the SelectedBibRecord code.
                var selectedBibBundle = JsonConvert.SerializeObject(_selectedBib);
                var intent = new Intent(this, typeof(BibResultDetailActivity));
                intent.PutExtra("SelectedBib", selectedBibBundle);
                StartActivityForResult(intent, (int)RequestedCodes.SelectedBibRecord);
            }
        }

        /// <summary>
        /// Result.Ok has two paths: a reply from the pick-location screen retries the hold with the
        /// new location; otherwise the request code chooses between queuing a retry after sign-in
        /// and merging flags from the detail screen.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            switch (resultCode)
            {
                case Result.Ok:
                    // When the returning screen sends a ReturnValue, it replaces _selectedBib with
                    // a deserialized copy, which is a separate object from the matching entry in
                    // the result list.
                    var returnValue = data?.GetStringExtra("ReturnValue") ?? "";
                    if (!string.IsNullOrWhiteSpace(returnValue))
                        _selectedBib = JsonConvert.DeserializeObject<BibliographicRecord>(returnValue);

                    var newLocationJson = data?.GetStringExtra("location") ?? "";
                    // isFromPickLocationScreen decides this branch from the FromScreen extra, so
                    // any request code can reach it.
                    if (newLocationJson != null && isFromPickLocationScreen(data))
                    {
                        SendAnalytics("ML_HOLDS", $"[{GetAnalyticsScreenName()}].[pickup_location_changed]", "action");

                        var newLocation = JsonConvert.DeserializeObject<Location>(newLocationJson);
                        AppSettingsManager.AddDefaultLocation(newLocation);
                        // The chosen location is saved as the default before the hold is placed
                        // again; the call runs on a pool thread, which is why the hold callbacks
                        // post their UI work with RunOnUiThread.
                        if (_selectedBib != null && _bookViewModel != null)
                            await Task.Run(async () => await _bookViewModel.PlaceHold(_selectedBib, PlaceHoldActionHandler, true));
                    }
                    else
                        switch (requestCode)
                        {
                            // Only flags are set here; the actual checkout or hold runs in
                            // OnResume, which Android calls after OnActivityResult.
                            case (int) RequestedCodes.SignInForCheckout:
                                _shouldCheckoutOnResume = true;
                                break;
                            case (int)RequestedCodes.SignInForPlaceOnHold:
                            _shouldPlaceHoldOnResume = true;
                            break;
                        case (int)RequestedCodes.SelectedBibRecord:
                           // The flags are only ever turned on here: an Action of "check_out" or
                           // "place_hold" sets the matching flag, and any other value leaves both
                           // as they were.
                           var action = data?.GetStringExtra("Action") ?? "";
                            _selectedBib.IsCheckedOut = action == "check_out" || _selectedBib.IsCheckedOut;
                            _selectedBib.IsOnHold = action == "place_hold" ||  _selectedBib.IsOnHold ;
                            _keywordSearchResultsAdapter.NotifyDataSetChanged();

                            break;
                        }
                    break;
                // A cancelled pick-location screen is only logged; no hold is attempted.
                case Result.Canceled:
                    if (isFromPickLocationScreen(data))
                        SendAnalytics("ML_HOLDS", $"[{GetAnalyticsScreenName()}].[change_pickup_location_failed]", "action");

                    break;
            }
        }

        /// <summary>
        /// Returns true only when the intent exists and its FromScreen extra equals
        /// "PickLocationActivity"; a null intent or missing extra gives false.
        /// </summary>
        private bool isFromPickLocationScreen(Intent data)
        {
            if (data == null)
                return false;

            var fromScreenName = data.GetStringExtra("FromScreen");
            if (fromScreenName == null)
                return false;

            return "PickLocationActivity" == fromScreenName;
        }

        /// <summary>
        /// Mirrors CheckoutActionHandler for holds: success marks the record on hold and refreshes,
        /// an unauthenticated result opens sign-in, and Faild only logs analytics.
        /// </summary>
        private void PlaceHoldActionHandler(ActionResult result)
        {
            switch (result)
            {
                case ActionResult.Success: 
                    OnPlaceOnHoldSuccess();
                    SendAnalytics("ML_HOLDS", $"[{GetAnalyticsScreenName()}].[hold_placed]", "action");
                    break;
                case ActionResult.Faild:
                    SendAnalytics("ML_HOLDS", $"[{GetAnalyticsScreenName()}].[place_hold_failed]", "action");
                    break;
                case ActionResult.UserNotAuthenticated: 
                    OnUserNotAuthenticatedForPlaceOnHold();
                    SendAnalytics("ML_HOLDS", $"[{GetAnalyticsScreenName()}].[place_hold_failed]", "action");
                    break;
            }
        }

        /// <summary>
        /// Can run more than once: the first call creates the filter adapter and later calls refill
        /// the existing one on the UI thread.
        /// </summary>
        private void SetupFilterList()
        {
            var allFormatsString = GetString(Resource.String.keyword_search_suggestion_allFormatsText);
            _ownMaterialTypes = AppSettingsManager.MaterialTypesKeywordSearchFiltering;
            // ToList makes a new list, so the Insert below does not change the list held by
            // AppSettingsManager.
            _ownMaterialTypes = _ownMaterialTypes.OrderBy(s => s.SecondaryMaterialTypeCategory).ToList();
            // The all-formats entry is always at index 0 with an empty Code, which is what
            // ChangeFilterCodeByItemIndex(0) and the "" default of _matTypeCode rely on.
            _ownMaterialTypes.Insert(0, new MaterialTypeMapApiModel
            {
                Code = "",
                MaterialTypeCategory = allFormatsString,
                SecondaryMaterialTypeCategory = allFormatsString
            });

            _keywordSearchFilterGroup.Text = allFormatsString;

            if (_keywordSearchFilterListView.Adapter == null)
            {
                _keywordSearchFilterAdapter = new KeywordSearchFilterAdapter(this, _ownMaterialTypes);
                _keywordSearchFilterListView.Adapter = _keywordSearchFilterAdapter;
            }
            else
            {
                _keywordSearchFilterAdapter.SearchResultItemsChanged(_ownMaterialTypes);
                RunOnUiThread(_keywordSearchFilterAdapter.NotifyDataSetChanged);
            }

            _keywordSearchFilterListView.Clickable = true;
            _keywordSearchFilterListView.ChoiceMode = ChoiceMode.Single;
        }

        /// <summary>
        /// Choosing a format applies it, collapses the list and starts a new search from page 0,
        /// with the count shown as 0 until results arrive.
        /// </summary>
        private async void _keywordSearchFilterListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (e.View is RelativeLayout selectedItem)
            {
                // The row's index comes from its Tag, which must hold a boxed int; rows whose view
                // is not a RelativeLayout are ignored.
                var index = (int) selectedItem.Tag;
                ChangeFilterCodeByItemIndex(index);

                FilterExpanded = false;

                SendAnalytics("ML_KEYWORD_SEARCH", $"[{GetAnalyticsScreenName()}].[keyword_search]", "action");

                await Search(0);

            }
        }

        /// <summary>
        /// Does nothing until SetupFilterList has run or when the index is out of range; otherwise
        /// it updates the highlighted row, header text and filter code together.
        /// </summary>
        private void ChangeFilterCodeByItemIndex(int index)
        {
            if (_keywordSearchFilterAdapter == null ||
                _keywordSearchFilterGroup == null ||
                _ownMaterialTypes == null)
                return;

            // Example: with the all-formats entry plus 4 types the count is 5, so only indexes 0
            // to 4 are accepted.
            var isValidIndex = index > -1 && index < _ownMaterialTypes.Count ;

            if (!isValidIndex)
                return;

            _keywordSearchFilterAdapter.SelectedItem = index;
            _keywordSearchFilterGroup.Text = _ownMaterialTypes[index].SecondaryMaterialTypeCategory;
            _matTypeCode = _ownMaterialTypes[index].Code;
        }

        /// <summary>
        /// Only one queued action runs per resume, and checkout wins if both flags are set; each
        /// flag is cleared before its action so a later resume does not repeat it.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            if (_shouldCheckoutOnResume)
            {
                _shouldCheckoutOnResume = false;
                await Checkout(_selectedBib);
            }
            else if (_shouldPlaceHoldOnResume)
            {
                _shouldPlaceHoldOnResume = false;
                await PlaceOnHold(_selectedBib);
            }
        }

        /// <summary>
        /// Sets the result without finishing; the back and up handlers call this first and then let
        /// the base class close the screen, so the caller always gets the current keyword with
        /// Result.Ok.
        /// </summary>
        private void FinishActivityWithResult()
        {
            var data = new Intent();
            data.PutExtra("Keyword", _keywordSearchEditText.Text);

            SetResult(Result.Ok, data);
        }

        public override void OnBackPressed()
        {
            FinishActivityWithResult();
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            // The toolbar up button returns the keyword the same way as the back button.
            if (id == Android.Resource.Id.Home)
            {
                FinishActivityWithResult();
                return base.OnOptionsItemSelected(item);
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Gaining focus shows the search button, label and blockout overlay; losing focus hides
        /// them again.
        /// </summary>
        private void KeywordSearchEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                SendAnalytics("ML_KEYWORD_SEARCH", $"[{GetAnalyticsScreenName()}].[keyword_enter]", "action");
                ExpandSearchElements();
            }
            else
                CollapseSearchElements();
        }

        private void OnSearchTextChanged(object sender, Android.Text.TextChangedEventArgs args)
        {
            SearchFieldChanged();
        }

        /// <summary>
        /// The button and clear icon change only on a transition between valid and invalid text, so
        /// repeated typing does not reset them each time.
        /// </summary>
        private void SearchFieldChanged()
        {
            // Clearing the text resets the filter to all formats; whitespace-only text such as "
            // " is not empty, so the filter stays, but the button is still disabled below.
            if (string.IsNullOrEmpty(_keywordSearchEditText.Text))
            {
                ChangeFilterCodeByItemIndex(0);
            }

            if (!_searchButton.Enabled && IsKeywordSearchTextValid())
            {
                EnableSearchButton();
                _clearSearchTextImageView.Visibility = ViewStates.Visible;
            }
            else if (!IsKeywordSearchTextValid() && _searchButton.Enabled)
            {
                DisableSearchButton();
                _clearSearchTextImageView.Visibility = ViewStates.Invisible;
            }
        }

        private void EnableSearchButton()
        {
            _searchButton.Enabled = true;
            _searchButton.SetTextColor(Android.Graphics.Color.White);
        }

        private void DisableSearchButton()
        {
            _searchButton.Enabled = false;
            var color = ColorHelper.GetColorFromInt(ContextCompat.GetColor(Android.App.Application.Context,
                Resource.Color.colorButtonInactive));
            _searchButton.SetTextColor(color);
        }

        /// <summary>
        /// Valid means at least one non-whitespace character.
        /// </summary>
        private bool IsKeywordSearchTextValid() =>
            !string.IsNullOrWhiteSpace(_keywordSearchEditText.Text);

        /// <summary>
        /// Starting from the button shows a count of 0 until the new results arrive.
        /// </summary>
        private async void OnSearchButtonClicked(object sender, EventArgs e)
        {
            SendAnalytics("ML_KEYWORD_SEARCH", $"[{GetAnalyticsScreenName()}].[keyword_search]", "action");
            await Search(0);
        }

        /// <summary>
        /// Resets the screen to a blank search: the results list and not-found message are hidden
        /// and the format filter code is cleared.
        /// </summary>
        private void OnClearSearchTextImageViewClicked(object sender, EventArgs e)
        {
            _keywordSearchEditText.Text = string.Empty;
            ExpandSearchElements();
            HideKeywordSearchResultElements();
            HideNothingWasFoundElement();
            _matTypeCode = "";
        }

        /// <summary>
        /// Requests page _page for the keyword and either rebuilds the list from it or, when
        /// savePreviousValues is set and a list adapter exists, appends it and keeps the scroll
        /// position.
        /// </summary>
        async Task SearchResults(string keyword, bool savePreviousValues = false, bool showLoadingIndicator = true, string matTypeCode= "")
        {
            // Paging from DoShowMore passes showLoadingIndicator false: the footer row shows its
            // own progress bar.
            if (showLoadingIndicator)
                MsgHelper.ShowLoading();
            var loaded = await ViewModel.SearchCommand(keyword, _page, savePreviousValues, matTypeCode);
            if (showLoadingIndicator)
                MsgHelper.HideLoading();
            // A failed load leaves the list, count and messages as they were.
            if (!loaded)
                return;
            HandleTotalCountValue();

            // Zero results keep the keyword for the not-found message and return before the list
            // is touched; Search has already cleared the adapter in that case.
            if (ViewModel.KeywordResults.Count == 0)
            {
                _keyword = keyword;
                SetCouldNotFindTextView();
                ShowNothingWasFoundElement();
                return;
            }

            SetCouldNotFindTextView();
            HideNothingWasFoundElement();
            ShowKeywordSearchResultElements();

            // Paging appends only while the list has an adapter and its last visible row is within
            // the current record count; otherwise the page replaces the whole list.
            if (savePreviousValues && _keywordSearchResultsListView.Adapter != null &&
                _keywordSearchResultsListView.LastVisiblePosition <= _keywordSearchRecords.Count)
            {
                // Restores the view after appending: with row 19 last visible, the list is
                // reselected at row 18, placed at the top offset of the current first child.
                var items = _keywordSearchResultsListView.LastVisiblePosition-1;
                var offset = 0;
                if (items >= 0)
                {
                    var firstView = _keywordSearchResultsListView.GetChildAt(0);
                    offset = (firstView == null) ? 0 : firstView.Top;
                }
                _keywordSearchRecords.AddRange(ViewModel.KeywordResults);
                _keywordSearchResultsAdapter.NotifyDataSetChanged();
                _keywordSearchResultsListView.SetSelectionFromTop(items, offset);
            }
            else
            {
                // A copy of the view model's page, since the Clear below empties the view model's
                // collection.
                _keywordSearchRecords = new ObservableCollection<BibliographicRecord>(ViewModel.KeywordResults);
                _keywordSearchResultsAdapter = new KeywordSearchResultsListAdapter(this, _keywordSearchRecords);
                _keywordSearchResultsListView.Adapter = _keywordSearchResultsAdapter;
            }

            // The page is emptied once its records have been copied or appended here.
            ViewModel.KeywordResults.Clear();
        }

        private void HideNothingWasFoundElement()
        {
            _keywordSearchNotFoundLayout.Visibility = ViewStates.Gone;
        }

        private void ShowNothingWasFoundElement()
        {
            _keywordSearchNotFoundLayout.Visibility = ViewStates.Visible;

            // The other-format suggestion is shown only when a format filter is active.
            if (_matTypeCode != string.Empty)
            {
                var spannedAnotherFormatSuggestion = GetSpannedAnotherFormatSuggestion();
                _trySelectOtherFormat.TextFormatted = spannedAnotherFormatSuggestion;
                _trySelectOtherFormat.Visibility = ViewStates.Visible;
            }
            else
            {
                _trySelectOtherFormat.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Fills the suggestion template with the category of the active filter and parses the
        /// result as HTML.
        /// </summary>
        private Android.Text.ISpanned GetSpannedAnotherFormatSuggestion()
        {
            var anotherFormatTemplate = GetString(Resource.String.keyword_search_suggestion_anotherFormatText);

            // Looks up by the current filter code; if no entry matches, the template gets a null
            // argument.
            var selectedFormatTextSecondary = _ownMaterialTypes.FirstOrDefault(x => x.Code == _matTypeCode)?.MaterialTypeCategory;

            // Up to API level N the one-argument FromHtml is used; later versions use the overload
            // with flags 0.
            if (Android.OS.Build.VERSION.SdkInt <= BuildVersionCodes.N)
                return Android.Text.Html.FromHtml(string.Format(anotherFormatTemplate, selectedFormatTextSecondary));

            return Android.Text.Html.FromHtml(string.Format(anotherFormatTemplate, selectedFormatTextSecondary), 0);

        }

        private void CollapseSearchElements()
        {
            _searchButton.Visibility = ViewStates.Gone;
            _keywordSearchLabel.Visibility = ViewStates.Gone;
            _keywordSearchBlockout.Visibility = ViewStates.Gone;
        }

        private void ExpandSearchElements()
        {
            _searchButton.Visibility = ViewStates.Visible;
            _keywordSearchLabel.Visibility = ViewStates.Visible;
            _keywordSearchBlockout.Visibility = ViewStates.Visible;
        }

        private void ShowKeywordSearchResultElements()
        {
            _keywordSearchResultsListView.Visibility = ViewStates.Visible;
        }

        private void HideKeywordSearchResultElements()
        {
            try
            {
                _keywordSearchResultsListView.Visibility = ViewStates.Gone;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The override lets Search show a fixed count, such as 0, before the query finishes;
        /// without it the view model's TotalCount is used.
        /// </summary>
        private void HandleTotalCountValue(int? overrideTotalCount = null)
        {
            var totalCount = overrideTotalCount ?? ViewModel.TotalCount;
            UpdateTitle(totalCount);

            _keywordSearchTotalCount.Visibility = ViewStates.Visible;
            // N0 adds group separators with no decimals in the current culture, for example 12345
            // becomes "12,345" in en-US.
            _keywordSearchTotalCount.Text = string.Format(GetString(Resource.String.keyword_search_results_count_area),
                totalCount.ToString("N0"));
        }

        /// <summary>
        /// -1 means no count and shows the default title; any other value, 0 included, goes into
        /// the title with a count.
        /// </summary>
        private void UpdateTitle(int count = -1)
        {
            Title = count == -1
                ? GetString(Resource.String.keyword_search_default_title)
                : string.Format(GetString(Resource.String.keyword_search_title_with_count),
                    count.ToString("N0"));
        } 

        private void SetCouldNotFindTextView()
        {
            // Example: a default text of 20 characters and keyword "cats" give a 26-character
            // text, and characters 20 to 26, the space, keyword and period, are set bold.
            var text = _couldNotFindDefaultText + " " + _keyword + ".";
            TextViewHelper.SetTextWithStyle(_couldNotFindTextView, text, TypefaceStyle.Bold, _couldNotFindDefaultText.Length, text.Length);
        }

        /// <summary>
        /// Only the keyboard's Search action starts a search; other editor actions are ignored.
        /// </summary>
        private async void OnSearchButtonFromKeyboardClicked(object obj,
            TextView.EditorActionEventArgs args)
        {
            if (args.ActionId == ImeAction.Search)
            {
                SendAnalytics("ML_KEYWORD_SEARCH", $"[{GetAnalyticsScreenName()}].[keyword_search]", "action");
                await Search(0);
            }
        }

        /// <summary>
        /// Offline, no request is made: the field loses focus, the search controls collapse and an
        /// error is shown.
        /// </summary>
        private async Task Search(int? overrideTotalCount = null)
        {
            if (IsConnected)
            {
                // A new search always starts at page 0 and rebuilds the list, since the adapter is
                // cleared below.
                _page = 0;
                HandleTotalCountValue(overrideTotalCount);
                _keyword = _keywordSearchEditText.Text;
                _keywordSearchResultsListView.Adapter = null;
                await SearchResults(_keywordSearchEditText.Text, matTypeCode: _matTypeCode);
            }
            else
            {
                _keywordSearchEditText.ClearFocus();
                CollapseSearchElements();
                ShowUnableToSearchMessage();
            }
        }

        private void ShowUnableToSearchMessage()
        {
            var msg1 = GetString(Resource.String.report_msg_unable_to_search);
            var msg2 = GetString(Resource.String.error_msg_no_connection);
            var btnText = GetString(Resource.String.error_btn_okay);

            // Both strings are joined with ". " into one error message.
            MsgHelper.ShowErrorMessage($"{msg1}. {msg2}");
        }

        /// <summary>
        /// Opening a record's details also needs a connection; offline the same search error is
        /// shown.
        /// </summary>
        private void OnResultRecordClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (IsConnected)
                StartBibDetailActivity(e.Position);
            else
                ShowUnableToSearchMessage();
        }

        private void OnCheckoutSuccess()
        {
            _selectedBib.IsCheckedOut = true;
            HandleItemsChange();
        }

        private void OnPlaceOnHoldSuccess()
        {
            _selectedBib.IsOnHold = true;
            HandleItemsChange();
        }

        /// <summary>
        /// Replaces the list entry that has the same RecordNumber with _selectedBib, because after
        /// a JSON round trip _selectedBib can be a different object from the one in the list; if
        /// none matches, nothing changes.
        /// </summary>
        private void HandleItemsChange()
        {
            RunOnUiThread(() =>
            {
                var foundRecord = _keywordSearchRecords.FirstOrDefault(r => r.RecordNumber == _selectedBib.RecordNumber);
                if (foundRecord == null)
                    return;

                var foundRecordIndex = _keywordSearchRecords.IndexOf(foundRecord);
                _keywordSearchRecords[foundRecordIndex] = _selectedBib;
                _keywordSearchResultsAdapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Loads the next page for the last searched keyword and filter, appending it without the
        /// full-screen loading indicator.
        /// </summary>
        internal async void DoShowMore()
        {
            _page++;
            await SearchResults(_keyword, true, false, _matTypeCode);
        }


        private void KeywordSearchHeaderOnClick(object sender, EventArgs eventArgs)
        {
            FilterExpanded = !FilterExpanded;
        }

        /// <summary>
        /// The record is sent as ReturnValue, the same key OnActivityResult reads back into
        /// _selectedBib, so the retry in OnResume acts on the same record.
        /// </summary>
        private void GoToSignInActivity(Intent intent, int warningMessageResourceId, int requestedCode)
        {
            var selectedBibBundle = JsonConvert.SerializeObject(_selectedBib);

            intent.PutExtra("ShowSkipButton", false);
            intent.PutExtra("WarningMessage", GetString(warningMessageResourceId));
            intent.PutExtra("ReturnToSomeScreen", true);
            intent.PutExtra("ReturnToScreen", "KeywordSearchActivity");
            intent.PutExtra("ReturnValue", selectedBibBundle);

            StartActivityForResult(intent, requestedCode);
        }

        /// <summary>
        /// Posted to the UI thread because the hold callback can run on a pool thread, as when the
        /// hold is retried inside Task.Run.
        /// </summary>
        private void OnUserNotAuthenticatedForPlaceOnHold()
        {
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(LibrarySignInActivity));
                GoToSignInActivity(intent, Resource.String.warning_message_sign_in_required_for_place_on_hold, (int)RequestedCodes.SignInForPlaceOnHold);
            });
        }

        /// <summary>
        /// Same as the hold case, with the checkout warning text and the SignInForCheckout request
        /// code that OnActivityResult turns into a checkout retry.
        /// </summary>
        private void OnUserNotAuthenticatedForCheckout()
        {
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(LibrarySignInActivity));
                GoToSignInActivity(intent, Resource.String.warning_message_sign_in_required_for_checkouts, (int)RequestedCodes.SignInForCheckout);
            });
        }
    }
}
