/*
 * Builds the library's home screen. OnCreate sets the title from the current library name and
 * looks up the two buttons and the web view. It then awaits, in turn, the version check, the
 * library fetch and the contact fetch. Only a successful contact fetch writes the email and phone
 * into the settings and fills the web view. The buttons get their click handlers in OnSubscribe
 * and lose them in OnUnsubscribe, which the base calls as the screen starts and stops.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;

namespace MyLibrary.Activities
{
    /// <summary>
    /// The library's home screen (the menu's default layout): the patron's checkouts and holds, and
    /// the library's Twitter or Facebook page in a web view whose links open in WebPageActivity.
    /// It loads the library's details (keeping its contact details in the settings) and checks the
    /// app version against the service.
    /// </summary>
    [Activity(Label = "Dashboard", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class LibraryDashboardActivity : BaseDrawerActivity
    {
        private readonly LibraryContactViewModel _libraryContactViewModel = DependencyContainer.Container.Resolve<LibraryContactViewModel>();
        private readonly LibraryDetailsViewModel _libraryDetailsViewModel = DependencyContainer.Container.Resolve<LibraryDetailsViewModel>();

        private Button _checkoutsButton;
        private Button _holdsButton;
        private WebView _socialMediaWebView;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // The name comes from the settings, which the library search screen fills when a
            // library is chosen.
            Title = AppSettingsManager.CurrentLibraryName;

            base.OnCreate(savedInstanceState);

            // The lookups must come after base.OnCreate, which sets the layout, and before the
            // first await. OnCreate returns to Android at that await, and OnStart then calls
            // OnSubscribe, which uses these fields.
            _checkoutsButton = FindViewById<Button>(Resource.Id.dashboardCheckoutsButton);
            _holdsButton = FindViewById<Button>(Resource.Id.dashboardHoldsButton);
            _socialMediaWebView = FindViewById<WebView>(Resource.Id.socialMediaWebView);

            if (GetBoolFromIntent("ShowSignOutConfirmation"))
            {
                MsgHelper.ShowSuccessMessage(GetString(Resource.String.sign_out_success_message));
            }

            var libraryId = GetSelectedLibraryId();
            // The three calls run one after another, each awaited before the next starts.
            await _libraryDetailsViewModel.CompareVersion(PackageManager.GetPackageInfo(PackageName, 0).VersionName);
            await _libraryDetailsViewModel.FetchLibraryCommand(libraryId);
            // On a false result the settings keep their earlier contact values and the web view is
            // left as it was.
            if (await _libraryContactViewModel.FetchLibraryDetail(libraryId, true))
            {
                // The contact details the FAQ screen shows.
                AppSettingsManager.CurrentLibraryContactEmail = _libraryContactViewModel.Library?.LibraryEmail;
                AppSettingsManager.CurrentLibraryContactPhone = _libraryContactViewModel.Library?.LibraryPhoneNumber;
                ShowSocialMedia(_libraryContactViewModel.Library);
            }
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            // Paired with the removals in OnUnsubscribe, so a screen that stops and starts again
            // has one handler per button, not two.
            _checkoutsButton.Click += CheckoutsButton_Click;
            _holdsButton.Click += HoldsButton_Click;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _checkoutsButton.Click -= CheckoutsButton_Click;
            _holdsButton.Click -= HoldsButton_Click;
        }

        private void CheckoutsButton_Click(object sender, EventArgs e)
        {
            BeginCheckoutsActivity();
        }

        private void HoldsButton_Click(object sender, EventArgs e)
        {
            BeginHoldsActivity();
        }

        /// <summary>
        /// The library's Twitter page, else its Facebook page; without either the view stays
        /// hidden.
        /// </summary>
        private void ShowSocialMedia(Library library)
        {
            // A Twitter link wins; the first Facebook link is taken only when there is none. A
            // null library or link list gives null.
            var link = library?.SocialMediaLinks?.FirstOrDefault(l => l.SocialMediaCategory == SocialMediaCategory.Twitter)
                       ?? library?.SocialMediaLinks?.FirstOrDefault(l => l.SocialMediaCategory == SocialMediaCategory.Facebook);
            if (link == null)
            {
                return;
            }

            // For example, a Url U and a display value of Follow us give <a href="U">Follow
            // us</a>.
            var snippet = $"<a href=\"{link.Url}\">{link.GetDisplayValue()}</a>";
            _socialMediaWebView.SetWebViewClient(new SocialMediaWebViewClient { Context = this, SocialMediaHtmlSnippet = snippet });
            _socialMediaWebView.LoadData(snippet, "text/html", "UTF-8");
            // The view is shown only after its content is loaded.
            _socialMediaWebView.Visibility = ViewStates.Visible;
        }
    }
}
