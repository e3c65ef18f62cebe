/*
 * Drives the swipeable keyword-search result list: one row per BibliographicRecord plus one extra
 * footer row at the end. GenerateView inflates either a swipe row or the footer layout, and
 * FillValues binds a record's title, author, publication info, status, material/year line, e-book
 * vendor badge and cover image. Each swipe row carries a single action button whose text, chosen
 * by SetSwipeLeftButtonText, also decides what a tap does: checkout, place hold or open details.
 * Binding the footer asks the KeywordSearchActivity to load more whenever the view model reports
 * extra results. The context must be a KeywordSearchActivity, since the adapter casts it to reach
 * its view model and actions.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Activities;
using MyLibrary.Listeners;
using MyLibrary.ViewModels;
using AndroidSwipeLayout.Adapters;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Innovative.MyLibrary.Validators;
using MyLibrary.Helpers;
using MyLibrary.Extensions;
using System;

using FFImageLoading.Views;
using Java.Lang;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Services;
using Autofac;
using MyLibrary.Managers;
using Innovative.MyLibrary.Domain.Utilities;

namespace MyLibrary.Adapters
{
    public class KeywordSearchResultsListAdapter :
        BaseSwipeAdapter
    {
        readonly Activity _context;
        /// <summary>
        /// Replaced by SearchResultItemsChanged. Because of the footer row, only positions 0 to
        /// Count - 2 index into this collection.
        /// </summary>
        ObservableCollection<BibliographicRecord> _results;
        readonly KeywordSearchResultsViewModel _vm;
        readonly AppSettingsManager _settings;
        readonly ILoggerDispatch _loggerDispatch;

        /// <summary>
        /// Example: 20 records give Count 21, and position 20 is the footer.
        /// </summary>
        public override int Count => _results.Count + 1;//+1 because force list to have one more item on bottom to display 'Show more' message
        public BibliographicRecord this[int position] => _results[position];

        readonly List<View> _converterViews = new List<View>();

        readonly IBibActionsHelper _bibActionsHelper = DependencyContainer.Container.Resolve<IBibActionsHelper>();
        readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();

        public KeywordSearchResultsListAdapter(Activity context, ObservableCollection<BibliographicRecord> results) : base()
        {
            _context = context;
            _results = results;

            _settings = DependencyContainer.Container.Resolve<AppSettingsManager>();

            // Throws InvalidCastException if the adapter is created with any other activity type.
            _vm = ((KeywordSearchActivity)_context).ViewModel;
            _loggerDispatch = DependencyContainer.Container.Resolve<ILoggerDispatch>();
        }

        public void SearchResultItemsChanged(ObservableCollection<BibliographicRecord> findResults)
        {
            _results = findResults;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// The last position (Count - 1) gets the footer type and every other position the bib
        /// type. This matches ViewTypeCount of 2, so recycled views are only handed to rows of the
        /// same kind.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == (Count - 1))
            {
                return (int)BibItemLayoutType.ShowMore;
            }

            return (int)BibItemLayoutType.Bib;

        }

        public override int ViewTypeCount { get { return 2; } }

        public override void FillValues(int position, View convertView)
        {
            // The click handler set up in GenerateView reads this Tag to find which record the
            // recycled view currently shows.
            convertView.Tag = position;
            if (!_converterViews.Contains(convertView))
            {
                _converterViews.Add(convertView);
            }

            var bibmainTitle = convertView.FindViewById<TextView>(Resource.Id.findResultMainTitle);
            var bibauthor = convertView.FindViewById<TextView>(Resource.Id.findResultAuthor);
            var bibPubInfo = convertView.FindViewById<TextView>(Resource.Id.findResultPubInfo);
            var bibMaterialNameYear = convertView.FindViewById<TextView>(Resource.Id.findResultMaterialNameYear);
            var bibImage = convertView.FindViewById<ImageViewAsync>(Resource.Id.findResultImageIcon);
            var bibEBibIcon = convertView.FindViewById<ImageView>(Resource.Id.findResultEBibVendorIcon);
            var bibSwipeActionsDescription = convertView.FindViewById<TextView>(Resource.Id.swipeActionsTextView);
            var bibRecordStatus = convertView.FindViewById<TextView>(Resource.Id.findResultStatusMsg);

            // Positions below Count - 1 are records. A null entry leaves the recycled row's
            // previous contents in place.
            if (position < (Count - 1))
            {
                var result = _results[position];
                if (result != null)
                {
                    SetSwipeLeftButtonText(result, bibSwipeActionsDescription);
                    bibmainTitle.SetTextAndVisibility(result.Title);
                    bibauthor.SetTextAndVisibility(result.Author);
                    bibPubInfo.SetTextAndVisibility(result.PubInfo);

                    // If the main title or author is empty, remove the top padding of the publication info.
                    if ((bibmainTitle.Visibility == ViewStates.Gone) || (bibauthor.Visibility == ViewStates.Gone))
                    {
                        bibPubInfo.SetPadding(bibPubInfo.PaddingLeft, 0, bibPubInfo.PaddingRight, bibPubInfo.PaddingBottom);
                    }


                    SetRecordStatus(result, bibRecordStatus);
                    // Material subcategory and publication year are joined through
                    // JoinWithSeparator into one line.
                    bibMaterialNameYear.SetTextAndVisibility(new[] { result.MaterialSubCategory, result.PubYear }.JoinWithSeparator());

                    if (result.EBib != null)
                    {

                        // An unrecognised vendor id still makes the badge visible, with whatever
                        // image the view already held.
                        switch (result.EBib.VendorId)
                        {
                            case "OVERDRIVE":
                                bibEBibIcon.SetImageResource(Resource.Drawable.overdrive_badge);
                                break;
                            case "_3M":
                                bibEBibIcon.SetImageResource(Resource.Drawable.match_3m_ebook_badge);
                                break;
                        }
                        bibEBibIcon.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        bibEBibIcon.Visibility = ViewStates.Gone;
                    }


                    // Not awaited, so binding finishes before the cover arrives.
                    LoadImageAsync(result.Isbn, bibImage);
                }
            }
            else
            {
                var progressBar = convertView.FindViewById<ProgressBar>(Resource.Id.progressBar);
                progressBar.Indeterminate = true;

                var swiper = convertView.FindViewById<AndroidSwipeLayout.SwipeLayout>(Resource.Id.findResultsSwipeLayout);
                // When there are no extra results, the footer's swipe layout is hidden and the
                // footer shows nothing.
                var showMore = _vm.HasExtraResults;
                swiper.Visibility = showMore ? ViewStates.Visible : ViewStates.Gone;

                // Binding the footer is what triggers DoShowMore, so it runs each time the footer
                // is bound while HasExtraResults is true.
                if (showMore)
                {
                    ((KeywordSearchActivity)_context).DoShowMore();
                }
            }

        }

        /// <summary>
        /// async void with every exception caught and ignored, so a failed cover load leaves the
        /// image view as it was and reports nothing to the caller.
        /// </summary>
        private async void LoadImageAsync(string imageIsbn, ImageViewAsync target)
        {
            try
            {
                await _bookjaketsHelper.LoadBookjaketAsync(imageIsbn, target, () =>
                {
                    // After loading, a drawable whose intrinsic height or width is 10 or less (for
                    // example a 1x1 image) is treated as having no cover and replaced with the
                    // placeholder.
                    var height = target.Drawable.IntrinsicHeight;
                    var width = target.Drawable.IntrinsicWidth;
                    if (height <= 10 || width <= 10)
                    {
                        _bookjaketsHelper.LoadPlaceholder(target);
                    }
                });

            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// The row/footer split here must agree with GetItemViewType and FillValues, which also
        /// treat Count - 1 as the footer.
        /// </summary>
        public override View GenerateView(int position, ViewGroup parent)
        {
            View view;
            TextView swipeActionTextView;
            AndroidSwipeLayout.SwipeLayout swipeLayout;

            if (position < Count - 1)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.keyword_search_find_results_action, parent, false);
                swipeLayout = view.FindViewById<AndroidSwipeLayout.SwipeLayout>(Resource.Id.findResultsSwipeLayout);
                swipeActionTextView = view.FindViewById<TextView>(Resource.Id.swipeActionsTextView);
                // The listener is attached once per inflated view and outlives recycling. It
                // therefore reads the row position from view.Tag at click time instead of
                // capturing a position.
                swipeActionTextView.SetOnClickListener(new CustomOnClickItemListner { HandleOnClick = async () =>
                    {
                        var rowPosition = (int) view.Tag;
                        var activity = (KeywordSearchActivity)_context;

                        // The action is chosen by comparing the button's current text with
                        // localized strings. This only works while SetSwipeLeftButtonText and
                        // these comparisons use the same string resources.
                        if (swipeActionTextView.Text == _context.GetString(Resource.String.menu_checkout))
                        {
                            activity.SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", activity.GetAnalyticsScreenName(), "begin_checkout"), "action");
                            await ((KeywordSearchActivity)_context).Checkout(_results[rowPosition]);
                        }
                        else if (swipeActionTextView.Text == _context.GetString(Resource.String.menu_place_hold))
                        {
                            activity.SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", activity.GetAnalyticsScreenName(), "begin_place_hold"), "action");
                            await activity.PlaceOnHold(_results[rowPosition]);
                        }
                        else
                        {
                            ((KeywordSearchActivity)_context).StartBibDetailActivity(rowPosition);
                        }
                        // The swipe row closes after whichever action ran has finished.
                        swipeLayout.Close();
                    }
                });
            }
            else
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.keyword_search_find_results_show_more, parent, false);
            }
            return view;

        }

        /// <summary>
        /// Every row, the footer included, reports the same swipe layout id.
        /// </summary>
        public override int GetSwipeLayoutResourceId(int position)
        {
            return Resource.Id.findResultsSwipeLayout;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Priority order: a record already checked out or on hold offers details; otherwise
        /// checkout if allowed, then place hold if allowed, else details.
        /// </summary>
        private void SetSwipeLeftButtonText(BibliographicRecord record, TextView textView)
        {
            // Sets the swipe action.
            if (record.IsCheckedOut || record.IsOnHold)
            {
                textView.Text = _context.GetString(Resource.String.menu_details);
                return;
            }

            // Sets the swipe action.
            if (_bibActionsHelper.CanCheckoutThisItem(record))
            {
                textView.Text = _context.GetString(Resource.String.menu_checkout);
                return;
            }

            if (_bibActionsHelper.CanPlaceHoldOnThisItem(record))
            {
                textView.Text = _context.GetString(Resource.String.menu_place_hold);
                return;
            }

            textView.Text = _context.GetString(Resource.String.menu_details);

        }

        
        /// <summary>
        /// On hold takes precedence when both flags are set. When neither is set, null is passed to
        /// SetTextAndVisibility.
        /// </summary>
        private void SetRecordStatus(BibliographicRecord record, TextView statusTextView)
        {
            string statusMsg = null;
            if (record.IsOnHold)
            {
                statusMsg = _context.GetString(Resource.String.find_results_on_hold);
            }
            else if (record.IsCheckedOut)
            {
                statusMsg = _context.GetString(Resource.String.find_results_checked_out);
            }

            statusTextView.SetTextAndVisibility(statusMsg);
        }

    }
}
