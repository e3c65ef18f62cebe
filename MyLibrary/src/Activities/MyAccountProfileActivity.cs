/*
 * Shows the patron's profile (name, expiration date, card number and email) and lets the patron
 * change the email, show the card, or open PIN change. OnCreate finds the views, awaits the
 * profile fetch and fills the text views from the view model's Profile, tolerating a null profile.
 * The email and card buttons are attached in OnSubscribe and detached in OnUnsubscribe, while the
 * change PIN button is wired once from SetChangePinRow. A successful email change updates both the
 * view and _profile, and sets an OK result carrying the profile as JSON under "profile_updated".
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Helpers;
using MyLibrary.Managers;
using MyLibrary.ViewModels;
using Newtonsoft.Json;

namespace MyLibrary.Activities
{
    [Activity(Label = "My Account",
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.ScreenSize)]
    public class MyAccountProfileActivity : BaseDrawerActivity
    {
        /// <summary>
        /// These fill the last bracketed part of the ML_ACTION analytics label, for example "[My
        /// Profile].[button].[show card]".
        /// </summary>
        private const string ShowCardAnalyticsButtonName = "show card";
        private const string ChangeEmailAnalyticsButtonName = "change (email)";

        private readonly MyAccountProfileViewModel _viewModel = new MyAccountProfileViewModel();

        /// <summary>
        /// The profile read after the fetch in OnCreate; it stays null when the fetch yields none,
        /// and its Email is changed in place after a successful email change.
        /// </summary>
        private Profile _profile;

        private TextView _nameTextView;
        private TextView _expiresTextView;
        private TextView _cardNumberTextView;
        private TextView _emailTextView;

        private LinearLayout _cardNumberLayout;

        private Button _changeEmailButton;
        private Button _showCardButton;

        

        protected override int LayoutResource => Resource.Layout.MyAccountProfile;

        public override string GetAnalyticsScreenName()
        {
            return "My Profile";
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.side_menu_my_account);

            base.OnCreate(savedInstanceState);

           

            _nameTextView = FindViewById<TextView>(Resource.Id.tvName);
            _expiresTextView = FindViewById<TextView>(Resource.Id.tvExpires);
            _cardNumberTextView = FindViewById<TextView>(Resource.Id.tvCardNumber);
            _emailTextView = FindViewById<TextView>(Resource.Id.tvEmail);

            _changeEmailButton = FindViewById<Button>(Resource.Id.btnChangeEmail);
            _showCardButton = FindViewById<Button>(Resource.Id.btnShowCard);

            _cardNumberLayout = FindViewById<LinearLayout>(Resource.Id.llCardNumber);

            // The profile is fetched without blocking the UI thread; the views below are filled in
            // once it arrives. A failed fetch leaves the profile null.
            await FetchProfile();
            _profile = _viewModel.Profile;

            _nameTextView.Text = _profile?.Name;
            // A date whose year prints as "/0001", as an unset DateTime does in slash-formatted
            // cultures, shows the not-available label; a null profile gives a null string and the
            // same label.
            string profileExpirationDate = _profile?.ExpirationDate.ToShortDateString();
            _expiresTextView.Text = !string.IsNullOrWhiteSpace(profileExpirationDate) && !profileExpirationDate.Contains("/0001") ? profileExpirationDate : GetString(Resource.String.not_available_label);
            _cardNumberTextView.Text = _profile?.PatronId;

            // The email view is filled only when a profile exists; otherwise it keeps the text
            // from the layout.
            if (_profile != null)
            {
                _emailTextView.Text = string.IsNullOrWhiteSpace(_profile.Email) ? GetString(Resource.String.not_available_label) : _profile.Email;
            }

            // The card number row follows the base class's IsShowBarcodeButtonVisible flag.
            _cardNumberLayout.Visibility = IsShowBarcodeButtonVisible ? ViewStates.Visible : ViewStates.Gone;

            SetChangePinRow();
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _changeEmailButton.Click += ChangeEmailButton_Click;
            _showCardButton.Click += ShowCardButton_Click;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _changeEmailButton.Click -= ChangeEmailButton_Click;
            _showCardButton.Click -= ShowCardButton_Click;
        }

        /// <summary>
        /// Copying the current window attributes keeps the other settings; a brightness of 1.0
        /// forces full brightness for this window only, and ResetBrightness's -1 returns control to
        /// the user's system setting.
        /// </summary>
        private void MaxBrightness()
        {
            var attributes = new WindowManagerLayoutParams();
            attributes.CopyFrom(Window.Attributes);
            attributes.ScreenBrightness = 1.0f;
            Window.Attributes = attributes;
        }

        private void ResetBrightness()
        {
            var attributes = new WindowManagerLayoutParams();
            attributes.CopyFrom(Window.Attributes);
            attributes.ScreenBrightness = -1.0f;
            Window.Attributes = attributes;
        }

        private void ShowCardButton_Click(object sender, System.EventArgs e)
        {
            SendAnalytics("ML_ACTION",
                          string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", ShowCardAnalyticsButtonName),
                          "source");

            // _profile can be null if the fetch failed; ShowCard then receives null and shows
            // nothing.
            ShowCard(_profile?.PatronId);
        }

        private void ChangeEmailButton_Click(object sender, System.EventArgs e)
        {
            SendAnalytics("ML_ACTION",
                          string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", ChangeEmailAnalyticsButtonName),
                          "source");

            // The library setting decides between the input dialog and an error message that says
            // the email cannot be changed.
            if (AppSettingsManager.CanChangeEmailInCurrentLibrary)
            {
                ShowChangeEmailDialogBox();
            }
            else
            {
                ShowChangeEmailAlertDialogBox();
            }
        }

        private void ShowChangeEmailAlertDialogBox()
        {
            string cantChangeMessage = GetString(Resource.String.my_account_profile_change_email_dialog_message); ;
            string cantChangeTitle = GetString(Resource.String.my_account_profile_change_email_dialog_title);

            // The title and message are joined into one error text, in the form "Title. Message".
            MsgHelper.ShowErrorMessage($"{cantChangeTitle}. {cantChangeMessage}");
        }

        /// <summary>
        /// Shows the dialog for entering a new email address.
        /// </summary>
        private void ShowChangeEmailDialogBox()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

            alert.SetTitle(GetString(Resource.String.my_account_profile_change_email_dialog_title));
            // Yes runs HandleChangeEmailEvent; No only closes the dialog.
            alert.SetPositiveButton(GetString(Resource.String.yes_label), HandleChangeEmailEvent);
            alert.SetNegativeButton(GetString(Resource.String.no_label), (senderAlert, args) => { });

            // Create custom layout
            alert.SetView(LayoutInflater.Inflate(Resource.Layout.MyAccountProfileChangeEmailDialog, null));

            RunOnUiThread(() => { alert.Show(); });
        }

        private async void HandleChangeEmailEvent(object sender, DialogClickEventArgs e)
        {
            if (!IsConnected)
            {
                return;
            }

            // The handler needs the dialog itself to reach the inflated email field; any other
            // sender ends handling silently.
            var dialog = sender as Android.App.AlertDialog;

            if (dialog == null)
            {
                return;
            }

            SendAnalytics("ML_ACTION",
                          string.Format("[{0}].[{1}].[{2} (pop-up:{3})]", GetAnalyticsScreenName(), "button", GetString(Resource.String.yes_label), GetString(Resource.String.my_account_profile_change_email_dialog_title)),
                          "source");

            var mailTextbox = dialog.FindViewById<EditText>(Resource.Id.email);

            // Blank input shows an error and sends no request, although the yes-button analytics
            // have already been sent.
            if (string.IsNullOrWhiteSpace(mailTextbox.Text))
            {
                MsgHelper.ShowErrorMessage(GetString(Resource.String.my_account_profile_change_email_no_email_message));
                return;
            }

            MsgHelper.ShowLoading();

            // The text is sent exactly as typed, and the view and profile are later updated with
            // the same text.
            var isSuccess = await _viewModel.ChangeEmail(mailTextbox.Text);

            MsgHelper.HideLoading();

            // On failure only the loading indicator is hidden; this method shows no message.
            if (isSuccess)
            {
                _emailTextView.Text = mailTextbox.Text;
                _profile.Email = mailTextbox.Text;

                Intent resultActivity = new Intent();

                resultActivity.PutExtra("profile_updated", JsonConvert.SerializeObject(_profile));

                // The result is only set here, so the caller receives it when this activity later
                // finishes.
                SetResult(Result.Ok, resultActivity);

                ShowEmailSuccessDialog();
            }
        }

        private void ShowEmailSuccessDialog()
        {
            string successMessage = GetString(Resource.String.my_account_profile_change_email_success_message);

            MsgHelper.ShowSuccessMessage(successMessage);
        }

        private void ChangePinButton_Click(object sender, System.EventArgs e)
        {
            // The library setting decides between opening ChangePinActivity and showing a combined
            // title and message error.
            if (AppSettingsManager.CanChangePasswordInCurrentLibrary)
            {
                StartActivity(typeof(ChangePinActivity));
            }
            else
            {
                string cantChangeMessage = GetString(Resource.String.my_account_profile_change_pin_dialog_cant_change_message); ;
                string cantChangeTitle = GetString(Resource.String.my_account_profile_change_pin_dialog_cant_change_title);

                MsgHelper.ShowErrorMessage($"{cantChangeTitle}. {cantChangeMessage}");
            }
        }

        /// <summary>
        /// Sets the change pin row.
        /// </summary>
        private void SetChangePinRow()
        {
            // hide change pin, sip2 doesn't support it
            if (AppSettingsManager.CurrentMethod?.AuthMethodName != AuthMethodName.Sip2)
            {
                // Any method other than Sip2, including a null current method, keeps the row and
                // wires its button; the handler is added on each call.
                var changePinButton = FindViewById<Button>(Resource.Id.btn_change_pin);
                changePinButton.Click += ChangePinButton_Click;
            }
            else
            {
                HideChangePinRow();
            }
        }

        /// <summary>
        /// Hides the change pin row.
        /// </summary>
        private void HideChangePinRow()
        {
            var changePinRow = FindViewById<LinearLayout>(Resource.Id.ll_change_pin);
            changePinRow.Visibility = ViewStates.Gone;
        }

        private async Task<bool> FetchProfile()
        {
            // OnCreate ignores the returned bool and reads the view model's Profile instead.
            return await _viewModel.FetchAccountProfile(true);
        }
    }
}
