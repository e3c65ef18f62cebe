/*
 * Lets the user type an ISBN and search for it, opening BibResultsActivity with the text in the
 * "IsbnNumber" extra. The search button stays disabled and dimmed until IsbnValidator accepts the
 * field's text. That check runs on every text change and once after an optional "SelectedIsbn"
 * extra is applied. Camera and Cancel both just finish this screen, and help opens
 * HelpWithScanningActivity. Analytics events are sent when the screen opens and on each search
 * tap.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using Innovative.MyLibrary.Validators;

using MyLibrary.Filters;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;

namespace MyLibrary.Activities
{
    [Activity(Label = "Enter Barcode Number", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class ScanBookManuallyActivity : BaseDrawerActivity
    {
        private Button _cancelButton;
        private Button _searchButton;
        private AutoCompleteTextView _isbnEditText;
        private ImageButton _scanByCameraButton;
        private ImageButton _helpManualButton;

        protected override int LayoutResource
        {
            get { return Resource.Layout.ScanBookManually; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.scanbooks_scannedbooktitle);

            base.OnCreate(savedInstanceState);

            // Sent before the connectivity check, so the open event is recorded even when the
            // screen then closes offline.
            SendAnalytics("ML_ISBN_SEARCH", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "isbn_enter"), "action");

            if (!IsConnected)
            {
                Finish();
                return;
            }

            _cancelButton = FindViewById<Button>(Resource.Id.CancelButton);
            _searchButton = FindViewById<Button>(Resource.Id.SearchButton);
            _isbnEditText = FindViewById<AutoCompleteTextView>(Resource.Id.IsbnEditText);
            _scanByCameraButton = FindViewById<ImageButton>(Resource.Id.ScanByCameraButton);
            _helpManualButton = FindViewById<ImageButton>(Resource.Id.Help_Manual);

            // Starts disabled; SetValidSearchButtonState below re-evaluates it after any prefill.
            _searchButton.Enabled = false;
            _searchButton.Alpha = 0.5f;
            _searchButton.Clickable = false;

            // The listener is given this activity through its ScanBookManuallyActivity property.
            // The TextChanged handler is attached separately in OnSubscribe.
            _isbnEditText.AddTextChangedListener(new ISBNTextChangedListener() { ScanBookManuallyActivity = this });
            _isbnEditText.RequestFocus();
            SetIsbnEditText(GetStringFromIntent("SelectedIsbn"));
            SetValidSearchButtonState();
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _cancelButton.Click += CancelButton_Click;
            _searchButton.Click += SearchButton_Click;
            _scanByCameraButton.Click += ScanByCameraButton_Click;
            _helpManualButton.Click += HelpManualButton_Click;
            _isbnEditText.TextChanged += IsbnEditText_TextChanged;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _cancelButton.Click -= CancelButton_Click;
            _searchButton.Click -= SearchButton_Click;
            _scanByCameraButton.Click -= ScanByCameraButton_Click;
            _helpManualButton.Click -= HelpManualButton_Click;
            _isbnEditText.TextChanged -= IsbnEditText_TextChanged;
        }

        /// <summary>
        /// Gives the field a fixed suggestion list and a hint. Android treats a Threshold of 0 as
        /// 1, so suggestions appear after one typed character.
        /// </summary>
        private void SetDebugIsbnData()
        {
            List<String> suggestions = new List<string>();
            suggestions.Add("9781560522331");
            suggestions.Add("9780761392026 //3M");
            suggestions.Add("9780310356080 // not found");
            suggestions.Add("9780761392033 // another 3m");
            suggestions.Add("9781400043927 //physical");
            suggestions.Add("9780761392026 //3M");
            suggestions.Add("9781400043927 //physical");
            suggestions.Add("1856975924 // qapl4 physical");
            suggestions.Add("9780307279460");
            suggestions.Add("1933652373");
            suggestions.Add("9780307588388 //Overdrive");
            suggestions.Add("0671024256");
            suggestions.Add("9780517643020 //no jacket item");
            suggestions.Add("9780596002916 //no result item");
            suggestions.Add("9780517643020");
            suggestions.Add("0452282152");
            suggestions.Add("0810814757");
            
            _isbnEditText.Hint = "Type a digit to see suggestions"; //Debug Only
            
            _isbnEditText.Adapter = new ArrayAdapter(this, Resource.Layout.SimpleAutoComplete, suggestions.ToArray());
            _isbnEditText.Threshold = 0;
        }

        public void SetIsbnEditText(string inputText)
        {
            // Null or blank input leaves the current text in place rather than clearing it.
            if (!string.IsNullOrWhiteSpace(inputText))
            {
                _isbnEditText.Text = inputText;
            }
        }

        private void HelpManualButton_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(HelpWithScanningActivity));
        }

        private void ScanByCameraButton_Click(object sender, EventArgs e)
        {
            // Returns to the previous activity rather than starting a camera screen.
            Finish();
        }

        private void IsbnEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            SetValidSearchButtonState();
        }

        private void SetValidSearchButtonState()
        {
            // Enabled, full opacity and clickable are set together; invalid text dims the button
            // to half opacity and blocks taps.
            if (IsbnValidator.IsValid(_isbnEditText.Text))
            {
                _searchButton.Enabled = true;
                _searchButton.Alpha = 1.0f;
                _searchButton.Clickable = true;
            }
            else
            {
                _searchButton.Enabled = false;
                _searchButton.Alpha = 0.5f;
                _searchButton.Clickable = false;
            }
        }

        private void SearchButton_Click(object sender, EventArgs e)
        {
            // Sent before the connectivity and blank checks, so taps that lead nowhere are still
            // counted.
            SendAnalytics("ML_ISBN_SEARCH", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "isbn_search"), "action");

            if (!IsConnected)
            {
                return;
            }

            string isbnText = _isbnEditText.Text;

            // Blank text shows an error and does not navigate. This check does not depend on the
            // validator.
            if (string.IsNullOrWhiteSpace(isbnText))
            {
                MsgHelper.ShowErrorMessage(GetString(Resource.String.scanbooks_invalidisbninfo));
                return;
            }

            var intent = new Intent(this, typeof(BibResultsActivity));
            intent.PutExtra("IsbnNumber", isbnText);
            // This screen stays on the back stack beneath the results.
            StartActivity(intent);
        }
        
        private void CancelButton_Click(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
