/*
 * Sets up the dialog's buttons from the hold's flags when the view is created, and handles their
 * clicks only while the fragment is resumed. It reports through a single DialogClosed event raised
 * from OnDismiss. An action button first stores its choice in _actionResult and then dismisses the
 * dialog, so all ways of closing pass through the same dismiss path.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Fragments
{
    /// <summary>
    /// What can be done with a hold: suspend or resume it (only where the library lets patrons
    /// and the hold allows it), cancel it, or change its pickup location, each as the hold
    /// permits. DialogClosed reports the action chosen ("freeze", "cancel" or "changeLocation"),
    /// or none when the dialog was closed without one.
    /// </summary>
    public class HoldActionsDialogFragment : DialogFragment
    {
        readonly Hold _hold;
        readonly bool _patronCanFreezeHold;
        Button _freezeButton;
        Button _cancelButton;
        Button _changeLocationButton;
        Button _closeButton;
        /// <summary>
        /// Null until an action button sets it.
        /// </summary>
        string _actionResult;
        public event EventHandler<HoldDialogEventArgs> DialogClosed;

        public HoldActionsDialogFragment(Hold hold, bool patronCanFreezeHold)
        {
            _hold = hold;
            _patronCanFreezeHold = patronCanFreezeHold;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.hold_actions_dialog, container, false);
            // Must be requested before the dialog's content is set, which happens after
            // OnCreateView; the hold title is shown by the layout's own text view instead.
            Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            Dialog.SetCancelable(true);
            Dialog.SetCanceledOnTouchOutside(true);

            view.FindViewById<TextView>(Resource.Id.holdActionsTitleTextView).Text = _hold.Title;
            _freezeButton = view.FindViewById<Button>(Resource.Id.holdFreezeButton);
            _cancelButton = view.FindViewById<Button>(Resource.Id.holdCancelButton);
            _changeLocationButton = view.FindViewById<Button>(Resource.Id.holdChangeLocationButton);
            _closeButton = view.FindViewById<Button>(Resource.Id.holdActionsCloseButton);

            // The label follows the current state: a frozen hold offers resume, any other hold
            // offers suspend.
            _freezeButton.Text = GetString(_hold.Frozen ? Resource.String.hold_action_resume : Resource.String.hold_action_suspend);
            // Both the library setting and the hold's own flag must allow it; otherwise the button
            // is Gone and takes no space.
            _freezeButton.Visibility = _patronCanFreezeHold && _hold.CanSuspendReactivate ? ViewStates.Visible : ViewStates.Gone;
            _cancelButton.Visibility = _hold.CanCancel ? ViewStates.Visible : ViewStates.Gone;
            _changeLocationButton.Visibility = _hold.CanChangePickupLocation ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Attached here and removed in OnPause, so each handler is subscribed at most once and
            // clicks are ignored while the fragment is paused.
            _freezeButton.Click += FreezeButton_Click;
            _cancelButton.Click += CancelButton_Click;
            _changeLocationButton.Click += ChangeLocationButton_Click;
            _closeButton.Click += CloseButton_Click;
        }

        public override void OnPause()
        {
            base.OnPause();
            _freezeButton.Click -= FreezeButton_Click;
            _cancelButton.Click -= CancelButton_Click;
            _changeLocationButton.Click -= ChangeLocationButton_Click;
            _closeButton.Click -= CloseButton_Click;
        }

        void FreezeButton_Click(object sender, EventArgs e) => Close("freeze");

        void CancelButton_Click(object sender, EventArgs e) => Close("cancel");

        void ChangeLocationButton_Click(object sender, EventArgs e) => Close("changeLocation");

        void CloseButton_Click(object sender, EventArgs e) => Dialog.Dismiss();

        void Close(string actionResult)
        {
            // Set before Dismiss, so it is in place when OnDismiss reads it.
            _actionResult = actionResult;
            Dialog.Dismiss();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // ActionResult is null for the close button, the back button or a tap outside.
            DialogClosed?.Invoke(this, new HoldDialogEventArgs { ActionResult = _actionResult });
        }
    }
}
