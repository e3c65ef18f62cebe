/*
 * Shows a portrait help screen with scanning instructions and an OK button. OnCreate sets the
 * title and finds the text view and the button, OnSubscribe and OnUnsubscribe add and remove the
 * single click handler, and that handler calls Finish to close the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Text;

namespace MyLibrary.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class HelpWithScanningActivity : BaseActivity
    {
        Button _okButton;

        protected override int LayoutResource => Resource.Layout.activity_help_with_scanning;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.help_with_scanning_dialog_title);

            base.OnCreate(savedInstanceState);

            TextView helpText = FindViewById<TextView>(Resource.Id.help_with_scanning_display_text);
            // Html.FromHtml turns the markup in the string resource into styled spans, so the tags
            // show as formatting rather than as literal text.
            helpText.TextFormatted = Html.FromHtml(GetString(Resource.String.help_with_scanning_instructions));
            _okButton = FindViewById<Button>(Resource.Id.help_with_scanning_ok_button);

        }

        protected override void OnSubscribe()
        {
            base.OnSubscribe();

            _okButton.Click += OkButton_Click;

        }

        protected override void OnUnsubscribe()
        {
            base.OnUnsubscribe();

            _okButton.Click -= OkButton_Click;

        }

        void OkButton_Click(object sender, System.EventArgs e)
        {
            this.Finish();
        }
    }

}
