using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace MyLibrary.Activities
{
    /// <summary>
    /// The licence the user must accept before using the app. Only the accept button records the
    /// acceptance; leaving the screen otherwise closes it with the licence still not accepted.
    /// </summary>
    [Activity(Label = "Licence agreement", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class LicenseAgreementActivity : BaseActivity
    {
        private Button _acceptButton;

        protected override int LayoutResource => Resource.Layout.LicenseAgreement;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.license_agreement_title);

            base.OnCreate(savedInstanceState);

            _acceptButton = FindViewById<Button>(Resource.Id.licenseAcceptButton);
        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _acceptButton.Click += AcceptButton_Click;
        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _acceptButton.Click -= AcceptButton_Click;
        }

        /// <summary>
        /// Goes on as the splash screen does once the licence is accepted: to the library search
        /// while no library is chosen, else to the dashboard.
        /// </summary>
        private void AcceptButton_Click(object sender, EventArgs e)
        {
            AppSettingsManager.IsLicenseAccepted = true;

            if (AppSettingsManager.CurrentLibraryId == 0)
            {
                StartActivity(typeof(LibrarySearchActivity));
            }
            else
            {
                AppSettingsManager.FirstLaunch = false;
                StartActivity(typeof(LibraryDashboardActivity));
            }

            Finish();
        }
    }
}
