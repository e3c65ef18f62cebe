/*
 * Shows a two-button confirm dialog with a title and caller-supplied button captions, and reports
 * through DialogClosed whether the user accepted. OnCreateView inflates the layout and fills in
 * the texts. OnResume and OnPause attach and detach the button handlers, so clicks are handled
 * only while the fragment is resumed. Both buttons end in Dialog.Dismiss, and OnDismiss then
 * raises DialogClosed with _isAccepted. Only the accept button sets that flag, so decline, back
 * press and outside taps all report false.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace MyLibrary.Fragments
{
    public class AlertDialogFragment : DialogFragment
    {
        readonly string _acceptButtonText;
        readonly string _declineButtonText;
        readonly string _dialogTitleText;
        Button _noActionButton;
        Button _acceptButton;
        TextView _dialogTitle;
        /// <summary>
        /// Stays false unless the accept button is clicked; nothing in this class resets it
        /// afterwards.
        /// </summary>
        bool _isAccepted;
        public event EventHandler<AlertDialogEventArgs> DialogClosed; 

        /// <summary>
        /// Leaves the title null, so OnCreateView falls back to the fixed default title text.
        /// </summary>
        public AlertDialogFragment(string acceptButtonText, string declineButtonText)
        {
            _acceptButtonText = acceptButtonText;
            _declineButtonText = declineButtonText;
        }

        public AlertDialogFragment(string dialogTitle, string acceptButtonText, string declineButtonText)
        {
            _acceptButtonText = acceptButtonText;
            _declineButtonText = declineButtonText;
            _dialogTitleText = dialogTitle;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.alert_dialog, container, false);
            // Requested before the view is returned and shown; it hides the system title bar so
            // only the layout's own title appears.
            Dialog.RequestWindowFeature((int) WindowFeatures.NoTitle);
            Dialog.SetCancelable(true);
            Dialog.SetCanceledOnTouchOutside(true);

            _dialogTitle = view.FindViewById<TextView>(Resource.Id.dialog_title_text);
            // A null title, as left by the two-argument constructor, shows the default text
            // instead.
            _dialogTitle.Text = _dialogTitleText ?? "Choose an action";
            _noActionButton = view.FindViewById<Button>(Resource.Id.no_action_button);
            _acceptButton = view.FindViewById<Button>(Resource.Id.accept_button);

            _noActionButton.Text = _declineButtonText;
            _acceptButton.Text = _acceptButtonText;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            _noActionButton.Click += NoActionButton_Click;
            _acceptButton.Click += AcceptButton_Click;
        }

        public override void OnPause()
        {
            base.OnPause();
            _noActionButton.Click -= NoActionButton_Click;
            _acceptButton.Click -= AcceptButton_Click;
        }

        void AcceptButton_Click(object sender, EventArgs e)
        {
            _isAccepted = true;
            Dialog.Dismiss();
        }

        void NoActionButton_Click(object sender, EventArgs e)
        {
            Dialog.Dismiss();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // Runs on every dismissal path, cancel included, so subscribers get a result however
            // the dialog was closed.
            DialogClosed?.Invoke(this, new AlertDialogEventArgs { IsAccepted = _isAccepted });
        }
    }

    /// <summary>
    /// Plain payload for DialogClosed; it does not derive from EventArgs.
    /// </summary>
    public class AlertDialogEventArgs
    {
        public bool IsAccepted { get; set; }
    }
}
