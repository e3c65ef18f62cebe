/*
 * Fills swipeable rows for a list of bibliographic search results and routes the row's swipe
 * button to open details, check out or place a hold. GenerateView builds each row once and
 * attaches its touch and click handlers. FillValues runs on every bind: it stores the current
 * position in the view's Tag and sets the title, details, format icon, supplier logo, status and
 * button label. The click handler then reads that Tag and matches the button's label against
 * string resources to pick an action, so the label chosen in SetSwipeLeftButtonText and the branch
 * taken on click must use the same strings. The hosting activity must be a BibResultsActivity.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidSwipeLayout.Adapters;
using Autofac;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using Innovative.MyLibrary.Validators;
using Java.Lang;
using MyLibrary.Activities;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using MyLibrary.Listeners;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters
{
    public class BibResultListAdapter : BaseSwipeAdapter
    {
        readonly Activity _context;
        ObservableCollection<BibliographicRecord> _bibResults;
        /// <summary>
        /// Resolved from the app's container when the adapter is constructed; decides whether
        /// checkout or hold is offered.
        /// </summary>
        readonly IBibActionsHelper _bibActionsHelper = DependencyContainer.Container.Resolve<IBibActionsHelper>();
        /// <summary>
        /// Records every row view that has been filled, each only once.
        /// </summary>
        readonly List<View> _converterViews = new List<View>();
        
        public override int Count => _bibResults.Count;

        /// <summary>
        /// What the row's swipe button does, by its label: open the details, place a hold or check
        /// out.
        /// </summary>
        public System.Action<int> BibOnResultClick { get; set; }

        /// <summary>
        /// Invoked with the row's record when the button reads as the checkout action; the
        /// analytics events are sent before it.
        /// </summary>
        public System.Action<BibliographicRecord> BibOnPlaceHoldClick { get; set; }

        /// <summary>
        /// Invoked with the row's record when the button reads as the place-hold action.
        /// </summary>
        public System.Action<BibliographicRecord> BibOnCheckoutClick { get; set; }

        public BibliographicRecord this[int position] => _bibResults[position];
        
        public BibResultListAdapter(Activity context, ObservableCollection<BibliographicRecord> bibResults)
        {
            _context = context;
            _bibResults = bibResults;
        }
        
        /// <summary>
        /// Swaps in a new result collection without refreshing the list, so the caller must notify
        /// the list that its data changed.
        /// </summary>
        public void BibResultItemsChanged(ObservableCollection<BibliographicRecord> bibResults)
        {
            _bibResults = bibResults;
        }

        public override long GetItemId(int position) => position;

        /// <summary>
        /// When a record is both checked out and on hold, the held text wins because it is set
        /// last.
        /// </summary>
        void SetBibCheckoutStatus(bool isCheckedOut, TextView bibCheckoutStatus, bool isOnHold)
        {
            if (!isCheckedOut && !isOnHold)
            {
                bibCheckoutStatus.Visibility = ViewStates.Gone;
            }
            
            if (isCheckedOut)
            {
                bibCheckoutStatus.Text = _context.GetString(Resource.String.checkout_status_bib_result_checked_out);
                bibCheckoutStatus.Visibility = ViewStates.Visible;
            }

            if (isOnHold)
            {
                bibCheckoutStatus.Text = _context.GetString(Resource.String.checkout_status_bib_result_held);
                bibCheckoutStatus.Visibility = ViewStates.Visible;
            }
        }

        public override void FillValues(int position, View convertView)
        {
            // The click handler is attached once in GenerateView, so the row's current position
            // must be stored here on every bind for it to act on the right record.
            convertView.Tag = position;
            
            if (!_converterViews.Contains(convertView))
            {
                _converterViews.Add(convertView);
            }
            
            var bibTitleTextView = convertView.FindViewById<TextView>(Resource.Id.textView_bib_title);
            var bibDetailsTextView = convertView.FindViewById<TextView>(Resource.Id.textView_bib_details);
            var bibFormatImage = convertView.FindViewById<ImageView>(Resource.Id.imageView_bib_format);
            var bibSupplierLogoImageView = convertView.FindViewById<ImageView>(Resource.Id.imageView_bib_supplier);
            var bibLibraryLocationTextView = convertView.FindViewById<TextView>(Resource.Id.textView_bib_library_location);
            var bibCheckoutStatus = convertView.FindViewById<TextView>(Resource.Id.textView_bib_checkout_status);
            var swipeActionTextView = convertView.FindViewById<TextView>(Resource.Id.textView_swipe_action);
            
            var bibRecord = _bibResults[position];

            if (bibRecord == null)
                return;
            
            bibTitleTextView.SetTextAndVisibility(bibRecord.Title);
            // Joins the subcategory and publication year into one details line, for example "Book"
            // and "2010".
            bibDetailsTextView.SetTextAndVisibility(new[]
            {
                bibRecord.MaterialSubCategory,
                bibRecord.PubYear
            }.JoinWithSeparator());

            var isCheckedOutOrOnHold = bibRecord.IsCheckedOut || bibRecord.IsOnHold;

            SetBibCheckoutStatus(bibRecord.IsCheckedOut, bibCheckoutStatus, bibRecord.IsOnHold);
            SetSwipeLeftButtonText(bibRecord, swipeActionTextView);

            // A null id hides the icon with Invisible rather than Gone, so the row keeps its
            // layout space.
            var iconId = new IconHelper().GetImageCode(bibRecord.MaterialSubCategory, isCheckedOutOrOnHold);
            if (iconId != null)
            {
                bibFormatImage.Visibility = ViewStates.Visible;
                bibFormatImage.SetImageResource(iconId.Value);
            }
            else
            {
                bibFormatImage.Visibility = ViewStates.Invisible;
            }
   
            if (bibRecord.EBib != null)
            {
                // Only these two vendor ids set a logo.
                switch (bibRecord.EBib.VendorId)
                {
                    case "OVERDRIVE":
                        bibSupplierLogoImageView.SetImageResource(Resource.Drawable.overdrive_all_color_logo);
                        break;
                    case "_3M":
                        bibSupplierLogoImageView.SetImageResource(Resource.Drawable.threeM_all_color_logo);
                        break;
                }
                // Appends a separator after a non-blank details line for electronic records.
                if (!string.IsNullOrWhiteSpace(bibDetailsTextView.Text))
                    bibDetailsTextView.Text += " | ";
            }
            else
            {
                // Resource id 0 is passed so the row shows no supplier logo.
                bibSupplierLogoImageView.SetImageResource(default(int));
            }

            bibLibraryLocationTextView.SetTextAndVisibility(bibRecord.PubInfo);
        }

        public override View GenerateView(int position, ViewGroup parent)
        {
            var view = _context.LayoutInflater.Inflate(Resource.Layout.bib_result_list_item, parent, false);
            var swipeActionTextView = view.FindViewById<TextView>(Resource.Id.textView_swipe_action);
            // The left swipe only sends an analytics event; the action itself runs from the swipe
            // button's click.
            var swipeListener = new CustomSwipeHandler
            {
                LeftSwipeCallBack = () =>
                {
                    // This cast throws InvalidCastException if the adapter is hosted by any other
                    // activity.
                    var activity = (BibResultsActivity)_context;
                    activity.SendAnalytics("ML_ACTION", $"[{activity.GetAnalyticsScreenName()}].[SLIDE_ACTION].[entry]", "source");
                }
            };
            view.SetOnTouchListener(swipeListener);
            swipeActionTextView.SetOnClickListener(new CustomOnClickItemListner { HandleOnClick = () =>
            {
                // Reads the position stored by FillValues, so the action follows whatever record
                // the recycled row currently shows.
                var position = (int)view.Tag;
                var activity = (BibResultsActivity)_context;
                activity.SendAnalytics("ML_ACTION", $"[{activity.GetAnalyticsScreenName()}].[button].[{swipeActionTextView.Text}]", "source");
                // The action is chosen by comparing the visible label with localized strings; any
                // label other than checkout or place hold falls through to opening the details.
                if (swipeActionTextView.Text == _context.GetString(Resource.String.bib_result_checkout_action))
                {
                    activity.SendAnalytics("ML_CHECKOUTS", $"[{activity.GetAnalyticsScreenName()}].[begin_checkout]", "action");
                    BibOnCheckoutClick?.Invoke(_bibResults[position]);
                }
                else if (swipeActionTextView.Text == _context.GetString(Resource.String.bib_result_place_hold_action))
                {
                    activity.SendAnalytics("ML_HOLDS", $"[{activity.GetAnalyticsScreenName()}].[begin_place_hold]", "action");
                    BibOnPlaceHoldClick?.Invoke(_bibResults[position]);
                }
                else
                {
                    BibOnResultClick?.Invoke(position);
                }
            }});
            return view;
        }

        /// <summary>
        /// Checks run in priority order: a record already checked out or on hold only offers
        /// details, then checkout if allowed, then place hold, otherwise details.
        /// </summary>
        void SetSwipeLeftButtonText(BibliographicRecord record, TextView textView)
        {
            if (record.IsCheckedOut || record.IsOnHold)
            {
                textView.Text = _context.GetString(Resource.String.bib_result_view_details_action);
                return;
            }
            if (_bibActionsHelper.CanCheckoutThisItem(record))
            {
                textView.Text = _context.GetString(Resource.String.bib_result_checkout_action);
                return;
            }
            if (_bibActionsHelper.CanPlaceHoldOnThisItem(record))
            {
                textView.Text = _context.GetString(Resource.String.bib_result_place_hold_action);
                return;
            }
            textView.Text = _context.GetString(Resource.String.bib_result_view_details_action);
        }

        public override int GetSwipeLayoutResourceId(int position) => Resource.Id.bib_result_layout;
        
        /// <summary>
        /// Returns null; callers reach records through the indexer.
        /// </summary>
        public override Object GetItem(int position) => null;
    }
}
