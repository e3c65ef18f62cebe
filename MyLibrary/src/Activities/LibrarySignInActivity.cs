/*
 * Lets a patron sign in to the selected library with a barcode and PIN, then sends them to the
 * dashboard or to a screen named in the intent. OnCreate reads intent extras (ReturnValue,
 * CanGoBack, ShowSkipButton, WarningMessage) to set up the page. It then fetches the available
 * auth methods on a background task and stores the chosen one in AppSettingsManager.CurrentMethod.
 * Sign-in reads that stored method to decide the LDAP flag it passes to the view model. Click
 * handlers are attached in OnSubscribe and removed in OnUnsubscribe, and a scanner activity fills
 * the barcode field through OnActivityResult.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Autofac;

using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Domain.Model.Services;

using MyLibrary.Helpers;
using MyLibrary.ViewModels;

using System.Threading.Tasks;

namespace MyLibrary.Activities
{
    /// <summary>
    /// Locked to portrait. ConfigChanges.Locale makes Android keep this activity alive across a
    /// locale change instead of recreating it.
    /// </summary>
    [Activity(Label = "Sign In", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class LibrarySignInActivity : BaseLibraryActivity
    {
        /// <summary>
        /// Created per activity instance rather than resolved from the container. Its LdapMethod
        /// and NativeMethod are read only after FetchAuthMethods has been awaited.
        /// </summary>
        private readonly LibrarySignInViewModel _viewModel = new LibrarySignInViewModel();

        private int _libraryId;
        private EditText _barcodeEditText;
        private EditText _pinEditText;
        private Button _signInButton;
        private Button _skipButton;
        private Button _barcodeScannerButton;
        private LinearLayout _signInWarningLayout;
        private TextView _signInWarningTextView;
        private TextView _authMethodChangeButton;
        private TextView _barcodeTextView;
        private TextView _passwordTextView;
        /// <summary>
        /// Opaque value taken from the "ReturnValue" extra and handed back unchanged to search
        /// screens after a successful sign-in.
        /// </summary>
        private string _returnValue;

        protected override int LayoutResource
        {
            get { return Resource.Layout.Library_SignIn; }
        }

        /// <summary>
        /// Back and the Up arrow both close with no result. The Skip/Back button instead goes to
        /// the dashboard through SkipButton_Click.
        /// </summary>
        public override void OnBackPressed()
        {
            FinishIntentWithNoResult(this);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                FinishIntentWithNoResult(this);
            }

            // The base handler still runs after the Home case has finished the activity.
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.SingInTitle);

            base.OnCreate(savedInstanceState);

            // When offline the screen closes at once, before any views are looked up or auth
            // methods fetched.
            if (!IsConnected)
            {
                Finish();
                return;
            }

            _barcodeEditText = FindViewById<EditText>(Resource.Id.BarcodeEditText);
            _pinEditText = FindViewById<EditText>(Resource.Id.PinEditText);
            _signInButton = FindViewById<Button>(Resource.Id.SignInButton);
            _skipButton = FindViewById<Button>(Resource.Id.SkipButton);
            _barcodeScannerButton = FindViewById<Button>(Resource.Id.BarcodeScannerButton);
            _signInWarningLayout = FindViewById<LinearLayout>(Resource.Id.SignInWarningLayout);
            _signInWarningTextView = FindViewById<TextView>(Resource.Id.SignInWarningTextView);
            _authMethodChangeButton = FindViewById<TextView>(Resource.Id.AuthMethodChangeButton);

            _barcodeTextView = FindViewById<TextView>(Resource.Id.barcodeTextView);
            _passwordTextView = FindViewById<TextView>(Resource.Id.passwordTextView);

            _libraryId = GetSelectedLibraryId();

            _returnValue = GetStringFromIntent("ReturnValue");

            // CanGoBack defaults to true when absent. On first launch, or when going back is not
            // allowed, the Up arrow is hidden and the button is labelled Skip; otherwise it is
            // labelled Back. Both labels lead to SkipButton_Click.
            bool canGoBack = GetBoolFromIntent("CanGoBack", true);
            if (AppSettingsManager.FirstLaunch || !canGoBack)
            {
                _skipButton.Text = GetString(Resource.String.SignInPageSkipLoginButtonText);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                SupportActionBar.SetHomeButtonEnabled(false);
            }
            else
            {
                _skipButton.Text = GetString(Resource.String.LoginPageBackButtonText);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
            }

            // ShowSkipButton defaults to true. When the button is hidden, the auth-method link
            // gets an 8 dp right margin, converted to pixels; when it is shown, the margin is 0.
            bool hasSkipButton = GetBoolFromIntent("ShowSkipButton", true);
            if (!hasSkipButton)
            {
                _skipButton.Visibility = ViewStates.Gone;
                    
                var authMethodLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                authMethodLayoutParams.RightMargin = LayoutHelper.DipsInPixels(8, this);
                _authMethodChangeButton.LayoutParameters = authMethodLayoutParams;
            }
            else
            {
                _skipButton.Visibility = ViewStates.Visible;

                var authMethodLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                authMethodLayoutParams.RightMargin = LayoutHelper.DipsInPixels(0, this);
                _authMethodChangeButton.LayoutParameters = authMethodLayoutParams;
            }

            SetWarningMessageIfNeeded();

            // Not awaited, so OnCreate returns before the prompts and CurrentMethod are set. View
            // changes made inside go through RunOnUiThread.
            Task.Run(async () =>
            {
                await ChooseInitialAuthMethod();
            });
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _signInButton.Click += SignInButton_Click;
            _skipButton.Click += SkipButton_Click;
            _barcodeScannerButton.Click += BarcodeScannerButton_Click;
            _authMethodChangeButton.Click += AuthMethodChangeButton_Click;
            _pinEditText.EditorAction += OnSignInFromKeyboardClicked;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _signInButton.Click -= SignInButton_Click;
            _skipButton.Click -= SkipButton_Click;
            _barcodeScannerButton.Click -= BarcodeScannerButton_Click;
            _authMethodChangeButton.Click -= AuthMethodChangeButton_Click;
            _pinEditText.EditorAction -= OnSignInFromKeyboardClicked;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Clearing focus on every resume leaves neither field focused, including after a
            // return from the scanner.
            _barcodeEditText.ClearFocus();
            _pinEditText.ClearFocus();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only an Ok result copies the "barcodeText" extra, so a cancelled scan leaves the
            // field unchanged. The request code is not checked, so an Ok result from any child
            // activity is handled this way.
            if (resultCode == Result.Ok)
            {
                _barcodeEditText.Text = data.GetStringExtra("barcodeText");
            }
        }

        private async Task ChooseInitialAuthMethod()
        {
            MsgHelper.ShowLoading();

            await _viewModel.FetchAuthMethods();

            RunOnUiThread(() =>
            {
                // The switch link appears only when both methods are available. Otherwise it is
                // Invisible, which keeps its space in the layout.
                _authMethodChangeButton.Visibility = ((_viewModel.LdapMethod.IsMethodAvailable &&
                    _viewModel.NativeMethod.IsMethodAvailable) ?ViewStates.Visible : ViewStates.Invisible) ;
            });

            // Runs on the background thread. ChangeAuthMethod moves its own view updates onto the
            // UI thread.
            SetAuthMethod();

            MsgHelper.HideLoading();
        }

        /// <summary>
        /// LDAP wins when both are offered. When neither is, CurrentMethod becomes null, and
        /// sign-in then passes false for the LDAP flag.
        /// </summary>
        private void SetAuthMethod()
        {
            if (_viewModel.LdapMethod.IsMethodAvailable)
            {
                ChangeAuthMethod(_viewModel.LdapMethod);
            }
            else if (_viewModel.NativeMethod.IsMethodAvailable)
            {
                ChangeAuthMethod(_viewModel.NativeMethod);
            }
            else
            {
                ChangeAuthMethod(null);
            }
        }

        /// <summary>
        /// The link swaps methods: while NativeSIP is current it picks LdapMethod; any other or
        /// null current method picks NativeMethod.
        /// </summary>
        private void AuthMethodChangeButton_Click(object sender, EventArgs e)
        {
            if (AppSettingsManager.CurrentMethod != null && AppSettingsManager.CurrentMethod.AuthMethodName == AuthMethodName.NativeSIP)
            {
                ChangeAuthMethod(_viewModel.LdapMethod);
            }
            else
            {
                ChangeAuthMethod(_viewModel.NativeMethod);
            }
        }

        private void ChangeAuthMethod(AuthMethod method)
        {
            // Stored before the null check, so passing null clears any method stored earlier.
            AppSettingsManager.CurrentMethod = method;

            if (method == null)
            {
                return;
            }

            // Fills blank prompts with the default placeholders on the view model's own AuthMethod
            // object, so the defaults stay on that object.
            CheckAuthMethodForEmptyData(method);

            RunOnUiThread(() =>
            {
                _barcodeTextView.Text = method.PatronIdPrompt;
                _passwordTextView.Text = method.PatronSecretPrompt;

                // The link names the other method: while NativeSIP is current it offers LDAP,
                // otherwise it offers native.
                _authMethodChangeButton.SetText((AppSettingsManager.CurrentMethod != null &&
                    AppSettingsManager.CurrentMethod.AuthMethodName == AuthMethodName.NativeSIP) ?
                    Resource.String.LibrarySignInManualLdapAuthMethodText :
                    Resource.String.LibrarySignInManualNativeAuthMethodText);
            });
        }

        private void CheckAuthMethodForEmptyData(AuthMethod method)
        {
            if (string.IsNullOrEmpty(method.PatronIdPrompt))
            {
                method.PatronIdPrompt = GetString(Resource.String.SignInUserPlaceholder);
            }

            if (string.IsNullOrEmpty(method.PatronSecretPrompt))
            {
                method.PatronSecretPrompt = GetString(Resource.String.SignInPinPlaceholder);
            }
        }

        /// <summary>
        /// Also called by the keyboard Send action with null arguments, which this handler does not
        /// use.
        /// </summary>
        private async void SignInButton_Click(object sender, EventArgs e)
        {
            if (!IsConnected)
            {
                return;
            }

            MsgHelper.ShowLoading();

            // The LDAP flag is true only when the current method is Ldap. For example, when both
            // methods are offered, SetAuthMethod picks LDAP and the flag is true until the user
            // switches; a null or NativeSIP method passes false.
            bool success = await _viewModel.SignIn(_barcodeEditText.Text, _pinEditText.Text,
                _libraryId, (AppSettingsManager.CurrentMethod != null && AppSettingsManager.CurrentMethod.AuthMethodName == AuthMethodName.Ldap));

            MsgHelper.HideLoading();

            if (success)
            {
                // The account and notification refresh runs in the background and is not awaited,
                // so navigation goes ahead at once. Notifications are checked only after the
                // account update finishes.
                Task.Run(async () =>
                {
                    //Account Caching
                    await DependencyContainer.Container.Resolve<MyAccountViewModel>().CheckForMyAccountUpdates();

                    //Notifications
                    await Task.Run(() => DependencyContainer.Container.Resolve<MyAccountViewModel>().CheckForNotifications(forceLocalRefresh: true));
                });

                // ReturnToSomeScreen defaults to false. If it is set but the screen name is blank,
                // sign-in falls back to the dashboard.
                if (GetBoolFromIntent("ReturnToSomeScreen", false))
                {
                    string returnToScreenName = GetStringFromIntent("ReturnToScreen");

                    if (!string.IsNullOrWhiteSpace(returnToScreenName))
                    {
                        ReturnToScreen(returnToScreenName);
                    }
                    else
                    {
                        GoToDashboard(_libraryId);
                    }
                }
                else
                {
                    GoToDashboard(_libraryId);
                }
            }
        }

        /// <summary>
        /// Search screens get an Ok result with the authenticated extras. My Account, checkouts
        /// and holds are started fresh. The dashboard gets a bare Ok. Unknown names go to the
        /// dashboard.
        /// </summary>
        private void ReturnToScreen(string screenName)
        {
            switch (screenName)
            {
                case "BibResultDetailActivity":
                    ReturnToPreviousActivityAuthenticated();
                    break;
                case "BibResultsActivity":
                    ReturnToPreviousActivityAuthenticated();
                    break;
                case "KeywordSearchActivity":
                    ReturnToPreviousActivityAuthenticated();
                    break;
                case "MyAccountActivity":
                    // Starting the target and then finishing removes sign-in from the back stack.
                    StartActivity(typeof(MyAccountActivity));
                    Finish();
                    break;
                case "MyAccountCheckoutsActivity":
                    StartActivity(typeof(MyAccountCheckoutsActivity));
                    Finish();
                    break;
                case "MyAccountHoldsActivity":
                    StartActivity(typeof(MyAccountHoldsActivity));
                    Finish();
                    break;
                case "LibraryDashboardActivity":
                    SetResult(Result.Ok);
                    Finish();
                    break;
                default:
                    GoToDashboard(_libraryId);
                    break;
            }
        }

        /// <summary>
        /// FromScreen and Authenticated tell the caller where the result came from. ReturnValue is
        /// added only when it is not blank.
        /// </summary>
        private void ReturnToPreviousActivityAuthenticated()
        {
            Intent intent = new Intent();
            intent.PutExtra("FromScreen", "LibrarySignInActivity");
            intent.PutExtra("Authenticated", true);

            if (!string.IsNullOrWhiteSpace(_returnValue))
            {
                intent.PutExtra("ReturnValue", _returnValue);
            }

            SetResult(Result.Ok, intent);
            Finish();
        }

        private void SkipButton_Click(object sender, EventArgs e)
        {
            // Clears FirstLaunch, so on later visits the button reads Back and Up is shown, unless
            // CanGoBack is false.
            AppSettingsManager.FirstLaunch = false;
            GoToDashboard(_libraryId);
        }

        private void BarcodeScannerButton_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(LibrarySignInScannerActivity));
            // Request code 0. OnActivityResult does not tell it apart from other requests.
            StartActivityForResult(intent, 0);
        }

        private void SetWarningMessageIfNeeded()
        {
            string warmingMessage = GetStringFromIntent("WarningMessage");

            // A blank or absent message hides the whole warning layout, not just the text.
            if (!string.IsNullOrWhiteSpace(warmingMessage))
            {
                _signInWarningLayout.Visibility = ViewStates.Visible;
                _signInWarningTextView.Text = warmingMessage;
            }
            else
            {
                _signInWarningLayout.Visibility = ViewStates.Gone;
            }
        }

        private void OnSignInFromKeyboardClicked(object obj, global::Android.Widget.TextView.EditorActionEventArgs args)
        {
            // Only the Send IME action signs in; other editor actions are ignored.
            if (args.ActionId == global::Android.Views.InputMethods.ImeAction.Send)
            {
                SignInButton_Click(null, null);
            }
        }
    }
}
