/*
 * Renders the user's checkouts as list rows showing title, author, due date and an overdue marker.
 * An ebook row shows a return button, a vendor logo and a help icon; any other row shows a renew
 * button. Button taps call back into the hosting activity, which must be a
 * MyAccountCheckoutsActivity. Cover images load on background tasks through the bookjacket helper,
 * with a placeholder used when there is no ISBN or the loaded image is tiny. CheckoutItemsChanged
 * only swaps the collection reference and raises no change notification itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Autofac;
using FFImageLoading;
using FFImageLoading.Views;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Resourses;
using Innovative.MyLibrary.Services;
using MyLibrary.Activities;
using MyLibrary.Extensions;
using MyLibrary.Fragments;
using MyLibrary.Helpers;
using MyLibrary.Listeners;

namespace MyLibrary.Adapters
{
    public class MyAccountCheckoutsListAdapter : BaseAdapter<Checkout>
    {
        private readonly Activity _context;
        private ObservableCollection<Checkout> _checkouts;
        private readonly ILoggerDispatch _loggerDispatch;
        /// <summary>
        /// Resolved from the static container when the adapter is constructed.
        /// </summary>
        private readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();

        public override int Count
        {
            get { return _checkouts.Count; }
        }

        public override Checkout this[int position]
        {
            get { return _checkouts[position]; }
        }

        public MyAccountCheckoutsListAdapter(Activity context, ObservableCollection<Checkout> checkouts)
        {
            _context = context;
            _checkouts = checkouts;
            _loggerDispatch = DependencyContainer.Container.Resolve<ILoggerDispatch>();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public void CheckoutItemsChanged(ObservableCollection<Checkout> checkouts)
        {
            // Replaces the backing collection. Count and the indexer read the new one from the
            // next call on.
            _checkouts = checkouts;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflating with the parent but attachToRoot false gives the row the parent's layout
            // params without adding it to the parent.
            var converted = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.MyAccountCheckoutListItem, parent, false);
            var checkoutTitleTextView = converted.FindViewById<TextView>(Resource.Id.checkoutTitleTextView);
            var checkoutAuthorTextView = converted.FindViewById<TextView>(Resource.Id.checkoutAuthorTextView);
            var checkoutDueDateTextView = converted.FindViewById<TextView>(Resource.Id.checkoutDueDateTextView);
            var checkoutOverdueImageView = converted.FindViewById<ImageView>(Resource.Id.checkoutOverdueImageView);
            var checkoutImageView = converted.FindViewById<ImageViewAsync>(Resource.Id.checkoutImageView);
            var checkoutRenewButton = converted.FindViewById<Button>(Resource.Id.checkoutRenewButton);

            var checkout = _checkouts[position];


            // A null entry returns the inflated or recycled view without binding any data.
            if (checkout == null)
                return converted;

            // A focusable button inside a list row would take focus from the row. Turning focus
            // off keeps row clicks working while the button still handles its own clicks.
            checkoutRenewButton.Focusable = false;
            checkoutRenewButton.FocusableInTouchMode = false;
            checkoutRenewButton.Clickable = true;

            checkoutTitleTextView.Text = checkout.Title;
            checkoutAuthorTextView.Text = checkout.Author;

            var dueDate = checkout.DueDate;
            checkoutDueDateTextView.Text = string.Format(_context.GetString(Resource.String.my_account_checkouts_due_date_text), dueDate.ToShortDateString());
            // The comparison is against today's midnight. An item due today is not overdue, while
            // one due yesterday gets the red label and the error icon.
            if (dueDate < DateTime.Today)
            {
                checkoutDueDateTextView.SetTextColor(ColorHelper.GetColor(_context, Resource.Color.myaccount_checkouts_overdue_label_red));
                checkoutOverdueImageView.SetImageResource(Resource.Drawable.download_ebook_error);
                checkoutOverdueImageView.Visibility = ViewStates.Visible;
            }
            else
            {
                checkoutDueDateTextView.SetTextColor(ColorHelper.GetColor(_context, Resource.Color.darkgreen));
                checkoutOverdueImageView.Visibility = ViewStates.Gone;
            }

            var vendorView = converted.FindViewById<LinearLayout>(Resource.Id.checkoutVendorView);
            var checkoutVendorImageView = converted.FindViewById<ImageView>(Resource.Id.checkoutVendorImageView);
            var checkoutVendorInfoImageView = converted.FindViewById<ImageView>(Resource.Id.checkoutVendorInfoImageView); ;
            // Every visibility is set in both branches, because a recycled row may last have shown
            // the other kind of item.
            if (checkout.IsEBook)
            {

                // The button is hidden when the ebook cannot be returned. The non-ebook branch
                // sets it back to Visible for recycled rows.
                checkoutRenewButton.Visibility = checkout.CanBeReturned ? ViewStates.Visible : ViewStates.Gone;
                checkoutRenewButton.Text = _context.GetString(Resource.String.return_ebook_checkout_label);
                vendorView.Visibility = ViewStates.Visible;

                // Only the two known vendor names get a logo and an info icon. Any other value
                // hides both.
                switch (checkout.VendorName)
                {
                    case "OVERDRIVE":
                        checkoutVendorImageView.SetImageResource(Resource.Drawable.overdrive_logo);
                        checkoutVendorInfoImageView.Visibility = ViewStates.Visible;
                        checkoutVendorImageView.Visibility = ViewStates.Visible;
                        break;
                    case "_3M":
                        checkoutVendorImageView.SetImageResource(Resource.Drawable._3m_logo);
                        checkoutVendorInfoImageView.Visibility = ViewStates.Visible;
                        checkoutVendorImageView.Visibility = ViewStates.Visible;
                        break;
                    default:
                        checkoutVendorInfoImageView.Visibility = ViewStates.Gone;
                        checkoutVendorImageView.Visibility = ViewStates.Gone;
                        break;
                }

                // SetOnClickListener replaces the previous listener, so a recycled row keeps only
                // the handler for the item it currently shows.
                checkoutVendorInfoImageView.SetOnClickListener(new CustomOnClickItemListner()
                {
                    HandleOnClick = () =>
                    {
                        // The closure captures this bind's checkout, so the help dialog is shown
                        // for the vendor of the item currently in the row.
                        CheckoutVendorInfoImageView_Click(checkout.VendorName);
                    }
                });
            }
            else
            {
                checkoutRenewButton.Visibility = ViewStates.Visible;
                checkoutRenewButton.Text = _context.GetString(Resource.String.renew_checkout_label);
                checkoutVendorInfoImageView.Visibility = ViewStates.Gone;
                checkoutVendorImageView.Visibility = ViewStates.Gone;
            }

            // The handler captures position and checkout from this bind. The activity receives
            // only the position, so it must index the same collection.
            var customClickListner = new CustomOnClickItemListner()
            {
                HandleOnClick = () =>
                {
                    // The return-or-renew choice compares the button's current text with the
                    // return label set in the ebook branch above.
                    if (checkout.IsEBook && (checkoutRenewButton.Text == _context.GetString(Resource.String.return_ebook_checkout_label))) 
                    {
                        var alert = new AlertDialog.Builder(_context);
                        alert.SetTitle(string.Format(_context.GetString(Resource.String.return_ebook_checkout_alert), checkout.Title));
                        // Check-in runs only from the dialog's positive button. The negative
                        // button just closes the dialog.
                        alert.SetPositiveButton(_context.GetString(Resource.String.return_ebook_checkout_button), (senderAlert, args) =>
                        {
                            ((MyAccountCheckoutsActivity)_context).DidClickCheckinButton(position);
                        });
                        alert.SetNegativeButton(_context.GetString(Resource.String.cancel_label), (senderAlert, args) => { });
                        alert.Show();
                    }
                    else 
                    {
                        ((MyAccountCheckoutsActivity)_context).DidClickRenewButton(position);
                    }
                }
            };
            checkoutRenewButton.SetOnClickListener(customClickListner);

            // An item counts as InnReach when it has no ISBN and its Record contains '@'; such an
            // item gets the app icon. Because its ISBN is empty, it also reaches the placeholder
            // branch below, which targets the same image view.
            if (IsInnReach(checkout))
            {
                Task.Run(async () =>
                {
                    await FFImageLoading.ImageService.Instance.LoadCompiledResource(_context.GetString(Resource.Drawable.Icon)).IntoAsync(checkoutImageView);
                });
            }


            // An ISBN that is null, empty or only whitespace gets the placeholder and ends the
            // bind here.
            if (string.IsNullOrWhiteSpace(checkout.Isbn))
            {
                _bookjaketsHelper.LoadPlaceholder(checkoutImageView);
                return converted;
            }

            // The cover loads on a thread-pool task, so GetView returns without waiting for it.
            // Any exception from the load is caught and discarded.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    await _bookjaketsHelper.LoadBookjaketAsync(checkout.Isbn, checkoutImageView, () =>
                     {
                         var width = checkoutImageView.Drawable.IntrinsicWidth;
                         var height = checkoutImageView.Drawable.IntrinsicHeight;

                         // An image 10 pixels or less in either dimension is replaced by the
                         // placeholder. For example, a 1x1 image fails both checks, while an
                         // 11x200 image is kept.
                         if (height <= 10 || width <= 10)
                             _bookjaketsHelper.LoadPlaceholder(checkoutImageView);
                     });
                }
                catch (Exception)
                {                    
                }
            });

            return converted;
        }

        private bool IsInnReach(Checkout checkout)
        {
            // Both conditions must hold: Isbn is null or empty, and Record contains '@'.
            return string.IsNullOrEmpty(checkout.Isbn) && checkout.Record.Contains("@");
        }

        private void CheckoutVendorInfoImageView_Click(string vendorName)
        {
            // Opens the ebook help dialog for the given vendor in a new fragment transaction,
            // under the tag Ebook_Help_Dialog.
            var tr = _context.FragmentManager.BeginTransaction();
            var dialog = new EBookHelpDialogFragment(_context, vendorName);
            dialog.Show(tr, "Ebook_Help_Dialog");
        }
    }
}
