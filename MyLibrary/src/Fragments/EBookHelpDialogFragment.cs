/*
 * Shows an e-book help dialog whose texts depend on the vendor name passed in, with a help button
 * that opens a web page and a close button. OnCreateView inflates the layout. For one vendor value
 * it replaces the message, the hours text and the help button caption; any other value keeps the
 * layout's defaults. OnResume and OnPause attach and detach the click handlers, and both buttons
 * dismiss the dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyLibrary.Activities;

namespace MyLibrary.Fragments
{
    public class EBookHelpDialogFragment : DialogFragment
    {
        /// <summary>
        /// Used only as the source context of the web page intent; the activity itself is started
        /// through this fragment's StartActivity.
        /// </summary>
        readonly Activity _context;
        Button _ebookInfoHelpButton;
        Button _ebookInfoCloseButton;
        readonly string _vendorName;

        public EBookHelpDialogFragment(Activity context, string vendorName)
        {
            _context = context;
            _vendorName = vendorName;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ebook_help_dialog, container, false);
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.SetCancelable(true);
            Dialog.SetCanceledOnTouchOutside(true);

            _ebookInfoHelpButton = view.FindViewById<Button>(Resource.Id.ebook_info_help_button);
            _ebookInfoCloseButton = view.FindViewById<Button>(Resource.Id.ebook_info_close_button);

            // Exact, case-sensitive comparison; any other vendor name, null included, keeps the
            // texts defined in the layout.
            if (_vendorName == "_3M")
            {
                var dialogMessage = view.FindViewById<TextView>(Resource.Id.ebook_help_dialog_message);                
                var hourLibTelWebText = view.FindViewById<TextView>(Resource.Id.hour_telwe_text);
                
                dialogMessage.Text = GetString(Resource.String._3m_help_dialog_message);
                hourLibTelWebText.Text = GetString(Resource.String._3m_hour_tel_we);
                _ebookInfoHelpButton.Text = GetString(Resource.String._3m_ebook_info);                
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            _ebookInfoCloseButton.Click += EbookInfoCloseButton_Click;
            _ebookInfoHelpButton.Click += EbookInfoHelpButton_Click;
        }

        public override void OnPause()
        {
            base.OnPause();
            _ebookInfoCloseButton.Click -= EbookInfoCloseButton_Click;
            _ebookInfoHelpButton.Click -= EbookInfoHelpButton_Click;
        }

        void EbookInfoHelpButton_Click(object sender, EventArgs e)
        {
            var webPageIntent = new Intent(_context, typeof(WebPageActivity));
            // The extras are keyed by the literal names Title and Url.
            webPageIntent.PutExtra("Title", GetString(Resource.String.hoursUrlDescription));
            // Picks the help URL by vendor: one literal selects its own URL, and every other
            // value, null included, gets the URL in the else branch.
            if (_vendorName == "OVERDRIVE") webPageIntent.PutExtra("Url", GetString(Resource.String.overdriveHelpUrl));
            else webPageIntent.PutExtra("Url", GetString(Resource.String._3mHelpUrl));
            this.StartActivity(webPageIntent);

            // Dismissed right after the page is started, so returning from that page does not
            // bring this dialog back.
            Dialog.Dismiss();
        }

        void EbookInfoCloseButton_Click(object sender, EventArgs e)
        {
            Dialog.Dismiss();
        }
    }
}
