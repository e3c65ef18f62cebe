/*
 * Lets the user change their PIN through three masked fields: current, new and retyped. Each text
 * edit updates one of three validity flags, and these flags decide whether the new-PIN fields are
 * enabled, whether the mismatch banner shows and whether the change button can be tapped. Focus
 * changes and the per-field show/hide buttons control the visibility and masking of each field.
 * OnCreate looks up the views and sets the starting state, and OnSubscribe and OnUnsubscribe
 * attach and detach every handler. A tap on the change button checks the fields again, awaits the
 * view model and closes the screen after a delay if the change succeeds.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Text;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;

namespace MyLibrary.Activities
{
    /// <summary>
    /// ConfigChanges.Orientation tells Android the activity handles orientation changes itself, so
    /// it is not recreated and the flags and field text are kept.
    /// </summary>
    [Activity(Label = "Change Password", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class ChangePinActivity : BaseDrawerActivity
    {
        private Button _changePinButton;
        private EditText _currentPinEditText, _newPinEditText, _retypeNewPinEditText;
        private Button _showCurrentPinButton, _showNewPinButton, _showRetypeNewPinButton, _cancelButton;
        private TextView _currentPinHelper;
        private readonly ChangePinViewModel _viewModel = new ChangePinViewModel();
        private LinearLayout _errorMessageLayout;
        private TextView _errorMessageTextView;
        /// <summary>
        /// Each showing flag is true while its field shows plain text; the show buttons flip it on
        /// every tap, starting from false.
        /// </summary>
        private bool _showingCurrentPinPassword, _showingNewPinPassword, _showingRetypeNewPinPassword;
        /// <summary>
        /// Only the text-change handlers set these flags, and EnableChangeButtonIfApplicable and
        /// ShowErrorMessageIfApplicable read them; all three start false.
        /// </summary>
        private bool _hasValidCurrentPinData, _hasValidNewPinData, _hasValidReTypePinData;
        /// <summary>
        /// A 1000 ms message time; after a successful change the screen waits this plus 100 ms
        /// before closing.
        /// </summary>
        private readonly int msgTimeout = 1000;

        protected override int LayoutResource => Resource.Layout.ChangePinLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.changePinSubTitle);
            base.OnCreate(savedInstanceState);
            // Every field looked up here is used by the handlers in OnSubscribe, so these lookups
            // must run before any handler is attached.
            _changePinButton = FindViewById<Button>(Resource.Id.changePinButton);
            _currentPinEditText = FindViewById<EditText>(Resource.Id.currentPin);
            _newPinEditText = FindViewById<EditText>(Resource.Id.newPin);
            _retypeNewPinEditText = FindViewById<EditText>(Resource.Id.retypeNewPin);
            _showCurrentPinButton = FindViewById<Button>(Resource.Id.showCurrentPinButton);
            _showNewPinButton = FindViewById<Button>(Resource.Id.showNewPinButton);
            _showRetypeNewPinButton = FindViewById<Button>(Resource.Id.showRetypeNewPinButton);
            _cancelButton = FindViewById<Button>(Resource.Id.cancelPinButton);
            _currentPinHelper = FindViewById<TextView>(Resource.Id.currentPinHelper);
            _errorMessageTextView = FindViewById<TextView>(Resource.Id.errorMessageTextView);
            _errorMessageLayout = FindViewById<LinearLayout>(Resource.Id.errorMessageLayout);
            // Run once at start with all flags false, so the change button begins disabled and the
            // new PIN fields begin locked.
            EnableChangeButtonIfApplicable();
            // The current-PIN flag is still false here, so this disables both the new and retype
            // fields until a valid current PIN is typed.
            CheckAvailabilityForNewPinFields();
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();
            // Each += here has a matching -= in OnUnsubscribe; a handler added to only one of the
            // two lists would either stay attached or never fire.
            _changePinButton.Click += ChangePinButton_Click;
            _showCurrentPinButton.Click += ShowCurrentPinButton_Click;
            _showNewPinButton.Click += ShowNewPinButton_Click;
            _showRetypeNewPinButton.Click += ShowRetypeNewPinButton_Click;
            _cancelButton.Click += CancelButton_Click;
            _currentPinEditText.TextChanged += CurrentPinEditText_TextChanged;
            _newPinEditText.TextChanged += NewPinEditText_TextChanged;
            _retypeNewPinEditText.TextChanged += RetypeNewPinEditText_TextChanged;
            // The focus handlers only show or hide the show/hide buttons; they do not touch the
            // validity flags.
            _currentPinEditText.FocusChange += CurrentPinEditText_FocusChange;
            _newPinEditText.FocusChange += NewPinEditText_FocusChange;
            _retypeNewPinEditText.FocusChange += RetypeNewPinEditText_FocusChange;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();
            _changePinButton.Click -= ChangePinButton_Click;
            _showCurrentPinButton.Click -= ShowCurrentPinButton_Click;
            _showNewPinButton.Click -= ShowNewPinButton_Click;
            _showRetypeNewPinButton.Click -= ShowRetypeNewPinButton_Click;
            _cancelButton.Click -= CancelButton_Click;
            _currentPinEditText.TextChanged -= CurrentPinEditText_TextChanged;
            _newPinEditText.TextChanged -= NewPinEditText_TextChanged;
            _retypeNewPinEditText.TextChanged -= RetypeNewPinEditText_TextChanged;
            _currentPinEditText.FocusChange -= CurrentPinEditText_FocusChange;
            _newPinEditText.FocusChange -= NewPinEditText_FocusChange;
            _retypeNewPinEditText.FocusChange -= RetypeNewPinEditText_FocusChange;
        }

        
        /// <summary>
        /// HasFocus is passed on as is, so gaining focus shows the button only if the field already
        /// holds text, and losing focus always hides it.
        /// </summary>
        private void RetypeNewPinEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            RetypeNewPinButtonChangeStatus(e.HasFocus);
        }

        private void NewPinEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            NewPinButtonChangeStatus(e.HasFocus);
        }

        private void CurrentPinEditText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            CurrentPinButtonChangeStatus(e.HasFocus);
        }

        /// <summary>
        /// The show/hide button appears only while its field has focus and holds at least one
        /// character.
        /// </summary>
        private void RetypeNewPinButtonChangeStatus(bool show)
        {
            if (show)
            {
                _showRetypeNewPinButton.Visibility = _retypeNewPinEditText.Text.Length > 0
                    ? ViewStates.Visible
                    : ViewStates.Invisible;
            }
            else
            {
                _showRetypeNewPinButton.Visibility = ViewStates.Invisible;
            }
        }


        /// <summary>
        /// Uses the same rule as the retype field: the button is visible only when the field has
        /// focus and is not empty.
        /// </summary>
        private void CurrentPinButtonChangeStatus(bool show)
        {
            if (show)
            {
                _showCurrentPinButton.Visibility = _currentPinEditText.Text.Length > 0
                    ? ViewStates.Visible
                    : ViewStates.Invisible;
            }
            else
            {
                _showCurrentPinButton.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Uses the same focus-and-length rule for the new PIN field's button.
        /// </summary>
        private void NewPinButtonChangeStatus(bool show)
        {
            if (show)
            {
                _showNewPinButton.Visibility = _newPinEditText.Text.Length > 0
                    ? ViewStates.Visible
                    : ViewStates.Invisible;
            }
            else
            {
                _showNewPinButton.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Example: with the new PIN "1234", a retyped "12" leaves the flag unchanged, "1235"
        /// clears it and "1234" sets it.
        /// </summary>
        private void RetypeNewPinEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each edit is treated as coming from the focused field, so the button appears as soon
            // as the field holds one character.
            RetypeNewPinButtonChangeStatus(true);

            // The retype flag is cleared only once the retyped text is at least as long as the new
            // PIN, so a partial prefix keeps its earlier value.
            if (_retypeNewPinEditText.Text == _newPinEditText.Text)
            {
                _hasValidReTypePinData = true;
            }
            else if (_retypeNewPinEditText.Text.Length >= _newPinEditText.Text.Length)
            {
                _hasValidReTypePinData = false;
            }

            ShowErrorMessageIfApplicable();
            EnableChangeButtonIfApplicable();
        }

        /// <summary>
        /// Example: new "1234" with retype "1243" shows the banner; retype "12" hides it; a new PIN
        /// of "123" hides it whatever the retype holds.
        /// </summary>
        private void ShowErrorMessageIfApplicable()
        {
            // The mismatch message appears only when the new PIN is valid and the retyped text is
            // at least as long, so it stays hidden while the user is still typing.
            if (_hasValidNewPinData && _retypeNewPinEditText.Text != null)
                if (_newPinEditText.Text != _retypeNewPinEditText.Text &&
                    _retypeNewPinEditText.Text.Length >= _newPinEditText.Text.Length)
                {
                    // The layout is made visible and its text is set to the verify message in the
                    // same step, so the banner never shows stale text.
                    _errorMessageLayout.Visibility = ViewStates.Visible;
                    _errorMessageTextView.Text = GetString(Resource.String.VerifyNewPin);
                }
                else
                {
                    // Gone rather than Invisible, so the banner takes no space while there is no
                    // mismatch.
                    _errorMessageLayout.Visibility = ViewStates.Gone;
                }
            else
                _errorMessageLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Example: with new and retype both "1234" the flag is true; shortening the new PIN to
        /// "123" makes the retype length 4 ≥ 3, so the flag clears.
        /// </summary>
        private void NewPinEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // true is passed for the same reason as in the retype handler: the edit is treated as
            // coming from the focused field.
            NewPinButtonChangeStatus(true);

            // A new PIN needs at least 4 characters; e.g. "123" fails and "1234" passes.
            _hasValidNewPinData = _newPinEditText.Text.Length >= 4;
            // Editing the new PIN re-checks the match too, so changing it after retyping can clear
            // or set the retype flag.
            if (_retypeNewPinEditText.Text == _newPinEditText.Text)
            {
                _hasValidReTypePinData = true;
            }
            else if (_retypeNewPinEditText.Text.Length >= _newPinEditText.Text.Length)
            {
                _hasValidReTypePinData = false;
            }

            ShowErrorMessageIfApplicable();
            EnableChangeButtonIfApplicable();
        }

        /// <summary>
        /// Example: "123" turns the helper text the secondary colour and clears the flag, while
        /// "1234" turns it the link colour and sets the flag.
        /// </summary>
        private void CurrentPinEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The same 4-character minimum applies to the current PIN, and the helper text colour
            // shows whether it is met.
            if (_currentPinEditText.Text.Length >= 4)
            {
                _currentPinHelper.SetTextColor(ColorHelper.GetColor(this, Resource.Color.mylibrary_primary_link_color));
                _hasValidCurrentPinData = true;

            }
            else
            {
                _currentPinHelper.SetTextColor(ColorHelper.GetColor(this, Resource.Color.mylibrary_secondary_extra_bgcolor));
                _hasValidCurrentPinData = false;
            }

            CurrentPinButtonChangeStatus(true);
            // The new and retype fields unlock only while the current PIN is valid; shortening it
            // locks them again but keeps their text.
            CheckAvailabilityForNewPinFields();
            EnableChangeButtonIfApplicable();
        }

        /// <summary>
        /// One flag sets both fields' Enabled state together; only OnCreate and the current-PIN
        /// text handler call this method.
        /// </summary>
        private void CheckAvailabilityForNewPinFields()
        {
            _newPinEditText.Enabled = _retypeNewPinEditText.Enabled = _hasValidCurrentPinData;
        }

        /// <summary>
        /// Enabled and Clickable are always set together, so the disabled button ignores taps as
        /// well as looking greyed out.
        /// </summary>
        private void EnableChangeButtonIfApplicable()
        {
            // The button needs all three flags; Alpha 0.5 greys it out while it is disabled.
            if (_hasValidCurrentPinData && _hasValidNewPinData && _hasValidReTypePinData)
            {
                _changePinButton.Enabled = true;
                _changePinButton.Alpha = 1.0f;
                _changePinButton.Clickable = true;
            }
            else
            {
                _changePinButton.Enabled = false;
                _changePinButton.Alpha = 0.5f;
                _changePinButton.Clickable = false;
            }
        }

        /// <summary>
        /// The analytics label is built from the screen name, "button" and the button text; a
        /// screen name "X" and text "Cancel" give "[X].[button].[Cancel]".
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            SendAnalytics("ML_ACTION",string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", _cancelButton.Text), "source");
            // Finish closes the screen without calling the view model, so nothing is sent.
            Finish();
        }

        /// <summary>
        /// HideReturnsTransformationMethod shows the text plainly and PasswordTransformationMethod
        /// masks it; the flag records which one is active.
        /// </summary>
        private void ShowRetypeNewPinButton_Click(object sender, EventArgs e)
        {
            if (!_showingRetypeNewPinPassword)
            {
                _showingRetypeNewPinPassword = true;
                // The selection is saved before the transformation changes and restored after it,
                // so the cursor keeps its place.
                var selectionStart = _retypeNewPinEditText.SelectionStart;
                var selectionEnd = _retypeNewPinEditText.SelectionEnd;
                _retypeNewPinEditText.TransformationMethod = HideReturnsTransformationMethod.Instance;
                // The label offers the opposite: hide while the text is visible, show while it is
                // masked.
                _showRetypeNewPinButton.Text = GetString(Resource.String.hideButton);
                _retypeNewPinEditText.SetSelection(selectionStart, selectionEnd);
            }
            else
            {
                // This branch masks the text again and switches the label back to show, keeping
                // the cursor position as the other branch does.
                _showingRetypeNewPinPassword = false;
                var selectionStart = _retypeNewPinEditText.SelectionStart;
                var selectionEnd = _retypeNewPinEditText.SelectionEnd;
                _retypeNewPinEditText.TransformationMethod = PasswordTransformationMethod.Instance;
                _showRetypeNewPinButton.Text = GetString(Resource.String.showButton);
                _retypeNewPinEditText.SetSelection(selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Same toggle as the retype field, with its own flag, for the new PIN field.
        /// </summary>
        private void ShowNewPinButton_Click(object sender, EventArgs e)
        {
            if (!_showingNewPinPassword)
            {
                _showingNewPinPassword = true;
                var selectionStart = _newPinEditText.SelectionStart;
                var selectionEnd = _newPinEditText.SelectionEnd;
                _newPinEditText.TransformationMethod = HideReturnsTransformationMethod.Instance;
                _showNewPinButton.Text = GetString(Resource.String.hideButton);
                _newPinEditText.SetSelection(selectionStart, selectionEnd);
            }
            else
            {
                _showingNewPinPassword = false;
                var selectionStart = _newPinEditText.SelectionStart;
                var selectionEnd = _newPinEditText.SelectionEnd;
                _newPinEditText.TransformationMethod = PasswordTransformationMethod.Instance;
                _showNewPinButton.Text = GetString(Resource.String.showButton);
                _newPinEditText.SetSelection(selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Same toggle, with its own flag, for the current PIN field.
        /// </summary>
        private void ShowCurrentPinButton_Click(object sender, EventArgs e)
        {
            if (!_showingCurrentPinPassword)
            {
                _showingCurrentPinPassword = true;
                var selectionStart = _currentPinEditText.SelectionStart;
                var selectionEnd = _currentPinEditText.SelectionEnd;
                _currentPinEditText.TransformationMethod = HideReturnsTransformationMethod.Instance;
                _showCurrentPinButton.Text = GetString(Resource.String.hideButton);
                _currentPinEditText.SetSelection(selectionStart, selectionEnd);
            }
            else
            {
                _showingCurrentPinPassword = false;
                var selectionStart = _currentPinEditText.SelectionStart;
                var selectionEnd = _currentPinEditText.SelectionEnd;
                _currentPinEditText.TransformationMethod = PasswordTransformationMethod.Instance;
                _showCurrentPinButton.Text = GetString(Resource.String.showButton);
                _currentPinEditText.SetSelection(selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// The field checks run again even though the button was enabled: "    " passes the
        /// 4-character minimum but fails IsNullOrWhiteSpace here.
        /// </summary>
        private async void ChangePinButton_Click(object sender, EventArgs e)
        {
            // The tap is logged before the connection check, so offline taps are counted too.
            SendAnalytics("ML_ACTION",string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", _changePinButton.Text), "source");

            // Offline taps are logged for analytics but then dropped with no message.
            if (!IsConnected)
                return;

            // Checks run in field order and only the first failing one shows an error.
            if ((string.IsNullOrWhiteSpace(_currentPinEditText.Text)))
            {
                MsgHelper.ShowErrorMessage(GetString(Resource.String.changeCurrentPwMessage), null);
            }
            else
            {
                if ((string.IsNullOrWhiteSpace(_newPinEditText.Text)))
                {
                    MsgHelper.ShowErrorMessage(GetString(Resource.String.changeNewPwMessage), null);
                }
                else
                {
                    if ((string.IsNullOrWhiteSpace(_retypeNewPinEditText.Text)))
                    {
                        MsgHelper.ShowErrorMessage(GetString(Resource.String.changeRenewPwMessage), null);
                    }
                    else
                    {
                        // Ordinal string inequality, so "1234" and "1234 " count as a mismatch.
                        if (_newPinEditText.Text != _retypeNewPinEditText.Text)
                        {
                            MsgHelper.ShowErrorMessage(GetString(Resource.String.changeRenewNoMatchMessage), null);
                        }
                        else
                        {
                            // do now the change password process

                            MsgHelper.ShowLoading(null);
                            // Only the current and new PIN are passed on; the retyped text serves
                            // only for the checks above.
                            var isSuccess = await _viewModel.ChangePin(_currentPinEditText.Text, _newPinEditText.Text);
                            // On failure the screen stays open; any message about it comes from
                            // outside this method.
                            MsgHelper.HideLoading();

                            // On success the screen waits msgTimeout + 100 = 1100 ms and then
                            // closes; on failure the entered text stays for another try.
                            if (isSuccess)
                            {
                                // The extra 100 ms on top of msgTimeout lets the success message
                                // finish before the screen closes.
                                await Task.Delay(msgTimeout + 100);
                                // Finish runs only after the awaited delay, so the activity stays
                                // open while the success message shows.
                                Finish();
                            }
                        }
                    }
                }
            }
        }
    }
}
