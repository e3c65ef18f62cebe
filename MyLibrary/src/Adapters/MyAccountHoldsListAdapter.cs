/*
 * Renders the user's holds as list rows. Ebook holds show their queue position and a vendor logo.
 * Other holds show a status with an optional suspended suffix, a hold or suspend-until date, their
 * priority in the queue, the pickup location and a ready-for-pickup icon. The modify button is
 * shown, made invisible or removed based on the hold's flags, and a tap on it is sent to the
 * hosting activity, which must be a MyAccountHoldsActivity. Cover loading follows the same pattern
 * as the checkouts adapter: an app icon for InnReach items, a placeholder without an ISBN, and
 * otherwise a background load with a size check.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Autofac;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Resourses;
using Innovative.MyLibrary.Services;

using MyLibrary.Activities;
using MyLibrary.Listeners;
using FFImageLoading.Views;
using MyLibrary.Helpers;
using Innovative.MyLibrary.Domain.Interfaces;
using MyLibrary.Extensions;
using FFImageLoading;

namespace MyLibrary.Adapters
{
    public class MyAccountHoldsListAdapter : BaseAdapter<Hold>
    {
        private readonly Activity _context;
        private ObservableCollection<Hold> _holds;
        private readonly ILoggerDispatch _loggerDispatch;
        private readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();

        public override int Count
        {
            get { return _holds.Count; }
        }

        public override Hold this[int position]
        {
            get { return _holds[position]; }
        }

        public MyAccountHoldsListAdapter(Activity context, ObservableCollection<Hold> holds)
        {
            // A null context fails immediately, instead of failing later inside GetView.
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _holds = holds;
            _loggerDispatch = DependencyContainer.Container.Resolve<ILoggerDispatch>();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public void HoldsItemsChanged(ObservableCollection<Hold> holds)
        {
            // Swaps the collection reference only; the list view must be refreshed separately to
            // show the new data.
            _holds = holds;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var converted = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.MyAccountHoldsListItem, parent, false);
            var holdTitleTextView = converted.FindViewById<TextView>(Resource.Id.holdTitleTextView);
            var holdAuthorTextView = converted.FindViewById<TextView>(Resource.Id.holdAuthorTextView);
            var holdStatusTextView = converted.FindViewById<TextView>(Resource.Id.holdStatusTextView);
            var holdInfoTextView = converted.FindViewById<TextView>(Resource.Id.holdInfoTextView);
            var holdLocationTextView = converted.FindViewById<TextView>(Resource.Id.holdLocationTextView);
            var holdImageView = converted.FindViewById<ImageViewAsync>(Resource.Id.holdImageView);
            var holdModifyButton = converted.FindViewById<Button>(Resource.Id.holdModifyButton);
            var holdReadyForPickupImageView = converted.FindViewById<ImageView>(Resource.Id.holdReadyForPickupImageView);
            var holdHoldDateTextView = converted.FindViewById<TextView>(Resource.Id.holdHoldDateTextView);
            var holdVendorImageView = converted.FindViewById<ImageView>(Resource.Id.holdVendorImageView);

            var hold = _holds[position];
            var vendorView = converted.FindViewById<LinearLayout>(Resource.Id.holdVendorLogoView);

            // A null hold returns the row without binding, after its views have been looked up.
            if (hold == null)
                return converted;

            holdTitleTextView.SetTextAndVisibility(hold.Title);
            holdAuthorTextView.SetTextAndVisibility(hold.Author);

            // For ebooks, the info line is formatted with hold.Position, and the status, pickup
            // icon and location lines are hidden.
            if (hold.IsEBook) 
            {
                vendorView.Visibility = ViewStates.Visible;
                holdInfoTextView.Text = string.Format(_context.GetString(Resource.String.available_holds_text), hold.Position);
                holdStatusTextView.Visibility = ViewStates.Gone;
                holdReadyForPickupImageView.Visibility = ViewStates.Gone;
                holdLocationTextView.Visibility = ViewStates.Gone;
                // Only the two known vendor names show a logo. Any other vendor hides the logo
                // image.
                switch (hold.VendorName)
                {
                    case "OVERDRIVE":
                        holdVendorImageView.SetImageResource(Resource.Drawable.overdrive_logo);
                        holdVendorImageView.Visibility = ViewStates.Visible;
                        break;
                    case "_3M":
                        holdVendorImageView.SetImageResource(Resource.Drawable._3m_logo);
                        holdVendorImageView.Visibility = ViewStates.Visible;
                        break;
                    default:
                        holdVendorImageView.Visibility = ViewStates.Gone;
                        break;
                }
            }
            else 
            {
                // The vendor views are hidden here, because a recycled row may last have shown an
                // ebook.
                vendorView.Visibility = ViewStates.Gone;
                holdVendorImageView.Visibility = ViewStates.Gone;
                // Whether the status code means ready for pickup is decided by Consts.HoldStatus,
                // and that decision controls the pickup icon.
                if (Consts.HoldStatus.ReadyForPickup(hold.Status.Code))
                {
                    holdReadyForPickupImageView.Visibility = ViewStates.Visible;
                    holdReadyForPickupImageView.SetImageResource(Resource.Drawable.hold_ready_for_pickup_icon);
                }
                else
                {
                    holdReadyForPickupImageView.Visibility = ViewStates.Gone;
                }

                if (hold.IsEphemeral) 
                {
                    holdInfoTextView.Visibility = ViewStates.Gone;
                }

                // The status name is followed by a space and the suspended label when the hold is
                // frozen. For example, code "i" with Frozen set gives the in-process string plus
                // the suspended text.
                holdStatusTextView.Text = GetLocalizedNameForHold(hold) + (hold.Frozen ? $" {_context.GetString(Resource.String.hold_suspended_label)}" : string.Empty);
                // The suspend-until text with ActivationDate appears only when an activation date
                // exists and the hold is frozen. Every other case shows the hold date.
                if (string.IsNullOrEmpty(hold.ActivationDate))
                {
                    holdHoldDateTextView.Text = string.Format(_context.GetString(Resource.String.holds_hold_date_text), hold.HoldDate);
                }
                else
                {
                    holdHoldDateTextView.Text = hold.Frozen ? string.Format(_context.GetString(Resource.String.suspend_hold_until_date_text), hold.ActivationDate) : string.Format(_context.GetString(Resource.String.holds_hold_date_text), hold.HoldDate);
                }
                holdStatusTextView.Visibility = ViewStates.Visible;
                // The resource format receives Priority first and PriorityQueueLength second, in
                // that order.
                holdInfoTextView.Text = String.Format(_context.GetString(Resource.String.holds_priority_and_queue_length_text), hold.Priority, hold.PriorityQueueLength);
                holdLocationTextView.Text = string.Format(_context.GetString(Resource.String.pickup_location_option), hold.PickupLocation.Name);
                holdLocationTextView.Visibility = ViewStates.Visible;
            }

            // Runs for both kinds of hold, after the branch-specific fields are bound.
            SetModifyButtonVisibility(hold, holdModifyButton);

            var customClickListner = new CustomOnClickItemListner()
            {
                HandleOnClick = () => {
                    ((MyAccountHoldsActivity)_context).HoldsModifyButton_ItemClick(position);
                }
            };
            // The listener captures this bind's position, and the activity resolves the hold from
            // that index.
            holdModifyButton.SetOnClickListener(customClickListner);

            // For an InnReach hold the app icon is loaded asynchronously. Since its ISBN is empty,
            // the placeholder branch below also runs for the same view.
            if (IsInnReach(hold))
            {
                Task.Run(async () =>
                {
                    await FFImageLoading.ImageService.Instance.LoadCompiledResource(_context.GetString(Resource.Drawable.Icon)).IntoAsync(holdImageView);
                });
            }

            if (string.IsNullOrWhiteSpace(hold.Isbn))
            {
                _bookjaketsHelper.LoadPlaceholder(holdImageView);
                return converted;
            }

            // Started without awaiting, so the row is returned while the cover is still loading.
            // Exceptions from the load are caught and dropped.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    await _bookjaketsHelper.LoadBookjaketAsync(hold.Isbn, holdImageView, () =>
                    {
                            var width = holdImageView.Drawable.IntrinsicWidth;
                            var height = holdImageView.Drawable.IntrinsicHeight;

                            // Covers of 10 pixels or less in width or height are swapped for the
                            // placeholder.
                            if (height <= 10 || width <= 10)
                                _bookjaketsHelper.LoadPlaceholder(holdImageView);
                    });
                }
                catch (Exception)
                {
                }
            });

            return converted;
        }

        /// <summary>
        /// A non-ebook ephemeral hold loses the button entirely (Gone, no space kept). Otherwise
        /// the button is Visible only when Modifiable. Even a modifiable hold becomes Invisible,
        /// keeping its space, when cancel, suspend/reactivate and pickup change are all disallowed.
        /// For example, Modifiable true with all three false gives Invisible.
        /// </summary>
        private void SetModifyButtonVisibility(Hold hold, Button holdModifyButton)
        {
            if (!hold.IsEBook && hold.IsEphemeral)
            {
                holdModifyButton.Visibility = ViewStates.Gone;
                return;
            }

            holdModifyButton.Visibility = hold.Modifiable ? ViewStates.Visible : ViewStates.Invisible;

            if (!hold.CanCancel && !hold.CanSuspendReactivate && !hold.CanChangePickupLocation)
            {
                holdModifyButton.Visibility = ViewStates.Invisible;
            }

        }

        private bool IsInnReach(Hold hold)
        {
            return string.IsNullOrEmpty(hold.Isbn) && hold.Record.Contains("@");
        }

        /// <summary>
        /// Five status codes map to localized strings. Any other code falls back to the Status.Name
        /// carried on the hold.
        /// </summary>
        private string GetLocalizedNameForHold(Hold hold)
        {
            switch (hold.Status.Code)
            {
                case "0":
                    return _context.GetString(Resource.String.hold_status_pending);
                case "b":
                    return _context.GetString(Resource.String.hold_status_pending_initial);
                case "i":
                    return _context.GetString(Resource.String.hold_status_in_process);
                case "j":
                    return _context.GetString(Resource.String.hold_status_pending_conflicts);
                case "t":
                    return _context.GetString(Resource.String.hold_status_pending_transit);
                default:
                    return hold.Status.Name;
            }
        }
    }
}
