/*
 * Lets the user start a catalog keyword search, open catalog search or start a scan. OnCreate
 * finds the views and sets the first state of the search button and clear icon, and OnSubscribe
 * and OnUnsubscribe add and remove the same handlers in pairs. Each text change decides whether
 * the search button is enabled and the clear icon shown. A search from the button or the
 * keyboard's Search action sends analytics and opens KeywordSearchActivity with the text under
 * "Keyword", and a successful result writes the keyword back into the field. A flag ties a
 * catalog-button click here to the canceled result that comes back from that launch.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Innovative.MyLibrary.Domain.Model;
using MyLibrary.Enums;
using MyLibrary.ViewModels;
using MyLibrary.Helpers;
using System;

namespace MyLibrary.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "FindActivity", ConfigurationChanges = ConfigChanges.Locale)]
    public class FindActivity : BaseDrawerItemActivity
    {
        Button _searchButton;
        EditText _keywordSearchEditText;
        LinearLayout _scanButtonLinearLayout;
        LinearLayout _searchCatalogButtonLinearLayout;
        ImageView _clearSearchTextImageView;
        /// <summary>
        /// Set when the catalog search button is clicked here, and cleared only when a canceled
        /// SearchCatalog result arrives while it is set; it decides whether that canceled result is
        /// consumed here or passed on to the base.
        /// </summary>
        bool _isSearchCatalogClickedFromFindActivity;

        protected override int LayoutResource => Resource.Layout.activity_main_find;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.find_catalog_title);

            base.OnCreate(savedInstanceState);
            _searchButton = FindViewById<Button>(Resource.Id.search_button);
            _keywordSearchEditText = FindViewById<EditText>(Resource.Id.search_text);
            _scanButtonLinearLayout = FindViewById<LinearLayout>(Resource.Id.scan_button_wrapper);
            _searchCatalogButtonLinearLayout = FindViewById<LinearLayout>(Resource.Id.search_catalog_button_wrapper);
            _clearSearchTextImageView = FindViewById<ImageView>(Resource.Id.clear_search_text);

            // Runs once on whatever text the field holds at creation, so the button and clear icon
            // match it before any TextChanged event fires.
            HandleSearchFieldChanged();
            
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            // Every handler added here is removed in OnUnsubscribe with the same method reference;
            // a handler added without its matching removal stays attached.
            _keywordSearchEditText.TextChanged += OnSearchTextChanged;
            _scanButtonLinearLayout.Click += OnScanButtonClicked;
            _searchCatalogButtonLinearLayout.Click += OnSearchCatalogButtonClicked;
            _searchButton.Click += OnSearchButtonClicked;
            _clearSearchTextImageView.Click += OnClearSearchTextImageViewClicked;
            _keywordSearchEditText.EditorAction += OnSearchButtonFromKeyboardClicked;

            _keywordSearchEditText.FocusChange += KeywordSearchEditTextOnFocusChange;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _keywordSearchEditText.TextChanged -= OnSearchTextChanged;
            _scanButtonLinearLayout.Click -= OnScanButtonClicked;
            _searchCatalogButtonLinearLayout.Click -= OnSearchCatalogButtonClicked;
            _searchButton.Click -= OnSearchButtonClicked;
            _clearSearchTextImageView.Click -= OnClearSearchTextImageViewClicked;
            _keywordSearchEditText.EditorAction -= OnSearchButtonFromKeyboardClicked;

            _keywordSearchEditText.FocusChange -= KeywordSearchEditTextOnFocusChange;
        }

        private void KeywordSearchEditTextOnFocusChange(object sender, View.FocusChangeEventArgs focusChangeEventArgs)
        {
            // Analytics are sent only when the field gains focus, not when it loses it, with the
            // label "[screen name].[keyword_enter]".
            if (focusChangeEventArgs.HasFocus)
                SendAnalytics("ML_KEYWORD_SEARCH", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "keyword_enter"), "action");
        }

        void HandleSearchFieldChanged()
        {
            // Acts only on transitions: it enables the button when it is disabled and the text has
            // become valid, and disables it when it is enabled and the text has become invalid.
            // When the button already matches the text, nothing changes, so the clear icon's
            // visibility only changes together with a button transition.
            if (!_searchButton.Enabled && IsKeywordSearchTextValid())
            {
                EnableSearchButton();
                _clearSearchTextImageView.Visibility = ViewStates.Visible;
                return;
            }

            if (!IsKeywordSearchTextValid() && _searchButton.Enabled)
            {
                DisableSearchButton();
                _clearSearchTextImageView.Visibility = ViewStates.Invisible;
            }
        }

        void OnSearchTextChanged(object sender, TextChangedEventArgs args)
        {
            HandleSearchFieldChanged();
        }

        void EnableSearchButton()
        {
            _searchButton.Enabled = true;
            _searchButton.SetTextColor(Color.White);
        }

        void DisableSearchButton()
        {
            _searchButton.Enabled = false;
            // Resolves the colour resource to an int through the application context and converts
            // it with ColorHelper before applying it as the text colour.
            var searchButtonColor = ContextCompat.GetColor(Application.Context, Resource.Color.white);
            var colorFromInt = ColorHelper.GetColorFromInt(searchButtonColor);
            _searchButton.SetTextColor(colorFromInt);
        }

        bool IsKeywordSearchTextValid()
        {
            // Returns false for null, empty or whitespace-only text; for example "   " is invalid,
            // while " a " is valid.
            return !String.IsNullOrEmpty(_keywordSearchEditText.Text) && !String.IsNullOrWhiteSpace(_keywordSearchEditText.Text);
        }

        void OnSearchButtonClicked(object sender, EventArgs e)
        {
            // With no connection, no analytics are sent and no activity is started; the user sees
            // only the combined error message.
            if (IsConnected) {
                SendAnalytics("ML_KEYWORD_SEARCH", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "keyword_search"), "action");
                StartKeywordActivity();
            } else {
                ShowUnableToSearchMessage();
            }
        }

        void ShowUnableToSearchMessage() {
            string title = GetString(Resource.String.connection_dialog_title);
            string message = GetString(Resource.String.connection_dialog_message_request_catalog);
            string ok = GetString(Resource.String.OK);
            // Title and message are joined with ". " into a single error string; for example "No
            // connection" and "Try again" become "No connection. Try again".
            MsgHelper.ShowErrorMessage(title + ". " + message, null);
        }

        void StartKeywordActivity()
        {
            Intent intent = new Intent(this, typeof(KeywordSearchActivity));
            // Passes the field text untrimmed under the "Keyword" extra, which OnActivityResult
            // reads back under the same key.
            intent.PutExtra("Keyword", _keywordSearchEditText.Text);
            // The request code lets OnActivityResult tell this result apart from SearchCatalog
            // results.
            StartActivityForResult(intent, (int)RequestedCodes.KeywordSearch);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == (int)RequestedCodes.KeywordSearch && resultCode == Result.Ok)
            {
                // Writing the text back also raises TextChanged; the explicit call below runs the
                // same recalculation, and repeating it changes nothing once the state matches.
                _keywordSearchEditText.Text = data.GetStringExtra("Keyword");
                HandleSearchFieldChanged();
            }
            else if (requestCode == (int)RequestedCodes.SearchCatalog && resultCode == Result.Canceled && _isSearchCatalogClickedFromFindActivity)
            {
                _isSearchCatalogClickedFromFindActivity = false;
                return; //don't pass this back to the base, it's already handled.
            }

            // Every other result reaches the base, including a KeywordSearch result that was
            // already handled above.
            base.OnActivityResult(requestCode, resultCode, data);
        }

        void OnClearSearchTextImageViewClicked(object sender, EventArgs e)
        {
            // Emptying the field raises TextChanged, which disables an enabled button and hides
            // this icon through HandleSearchFieldChanged.
            _keywordSearchEditText.Text = string.Empty;
        }

        void OnSearchCatalogButtonClicked(object sender, EventArgs e)
        {
            // Set before launching so that OnActivityResult can recognise the canceled result from
            // this launch.
            _isSearchCatalogClickedFromFindActivity = true;

            BeginSearchCatalogActivity();
        }

        void OnScanButtonClicked(object sender, EventArgs e)
        {
            BeginScanBookActivity(false);
        }

        void OnSearchButtonFromKeyboardClicked(object obj, TextView.EditorActionEventArgs args)
        {
            // Only the keyboard's Search action starts a search; other editor actions on the field
            // are ignored.
            if (args.ActionId == Android.Views.InputMethods.ImeAction.Search)
            {
                SendAnalytics("ML_KEYWORD_SEARCH", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "keyword_search"), "action");
                StartKeywordActivity();
            }
        }
        
    }
    
}
