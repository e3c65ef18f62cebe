/*
 * Fills the detail screen from the view model's SelectedBib and BibliographicDetailInformation.
 * LoadUserInterface runs the steps in order: text fields, the sample, checkout and hold buttons,
 * the type icon, then the copies or external-links list, then availability, and finally the cover
 * image. The list step fetches the first page of copies and sets _extraItemsMode. SetAvailability
 * reads that mode, so it must run after the list step. A scroll handler collapses the detail
 * section when the list scrolls down and shows it again when the list returns to the top.
 */
using Android.App;
using Android.Net;
using Android.Views;
using Android.Widget;
using Autofac;
using FFImageLoading;
using Innovative.MyLibrary.Domain;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using MyLibrary.Adapters;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using System.Threading.Tasks;

namespace MyLibrary.Activities
{
    public partial class BibResultDetailActivity
    {
        private async Task LoadUserInterface()
        {
            SetTextProperties();
            SetSampleButton();
            SetCheckoutButton();
            SetPlaceHoldButton();
            // The first icon already reflects an existing loan or hold on the record.
            SetBibTypeImage(_viewModel.SelectedBib.IsCheckedOut || _viewModel.SelectedBib.IsOnHold);
            // Awaited so that _extraItemsMode is set before SetAvailability reads it.
            await SetCopiesOrExternalLinks();
            SetAvailability();

            if (_viewModel.BibliographicDetailInformation != null)
            {
                // The cover is requested only when detail information exists. OnSuccess then
                // checks what was loaded.
                _bookjaketsHelper.LoadBookjaket(_viewModel.BibliographicDetailInformation.Isbn, _bibImageView, OnSuccess);
            }
        }

        private void OnSuccess()
        {
            int imageWidth = _bibImageView.Drawable.IntrinsicWidth;
            int imageHeight = _bibImageView.Drawable.IntrinsicHeight;

            // A drawable of 10 pixels or less in either dimension is replaced by the bundled
            // placeholder jacket. For example, a 1x1 image gets the placeholder, while an 11x200
            // image is kept.
            if (imageHeight <= 10 || imageWidth <= 10) //there is no image there or it is very very small
            {
                ImageService.Instance.LoadCompiledResource(GetString(Resource.Drawable.bookjacket)).Into(_bibImageView);
            }
        }

        private void SetTextProperties()
        {
            _bibNameTextView.Text = _viewModel.SelectedBib.Title;
            _bibAuthorTextView.Text = _viewModel.SelectedBib.Author;
            // The argument assigns PubInfo to Text and passes the same value on to
            // SetTextAndVisibility.
            _bibPublisherTextView.SetTextAndVisibility(_bibPublisherTextView.Text = _viewModel.SelectedBib.PubInfo);

            _bibTypeAndAvailabilityTextView.SetTextAndVisibility(new string[] { _viewModel.SelectedBib.MaterialSubCategory, _viewModel.SelectedBib.PubYear }.JoinWithSeparator());

            if (_viewModel.BibliographicDetailInformation != null)
            {
                _bibDetailTextView.SetTextAndVisibility(_viewModel.BibliographicDetailInformation.Description);
                // Builds the holds line as number, text, number, text. For example, 3 holds and 2
                // items give "3 <holds text> 2 <items text>".
                _bibHoldsTextView.Text = _viewModel.BibliographicDetailInformation.HoldsCount.ToString() + " " + GetString(Resource.String.holds_result_message) + " " + _viewModel.BibliographicDetailInformation.ItemCount.ToString() + " " + GetString(Resource.String.items_today_result_message);
                _bibIsbnTextView.SetTextAndVisibility(GetIsbn());

                _bibEditionTextView.SetTextAndVisibility(_viewModel.BibliographicDetailInformation.Edition);
                _bibSeriesTextView.SetTextAndVisibility(_viewModel.BibliographicDetailInformation.Series);
            }
        }

        /// <summary>
        /// The selected record's ISBN is checked last, so it wins over the detail ISBN when both
        /// are present. If neither has a value, the result is an empty string.
        /// </summary>
        private string GetIsbn()
        {
            var ISBNvalue = string.Empty;
            if (!string.IsNullOrWhiteSpace(_viewModel.BibliographicDetailInformation.Isbn))
            {
                ISBNvalue = "ISBN " + _viewModel.BibliographicDetailInformation.Isbn;
            }
            if (!string.IsNullOrWhiteSpace(_viewModel.SelectedBib.Isbn))
            {
                ISBNvalue = "ISBN " + _viewModel.SelectedBib.Isbn;
            }
            return ISBNvalue;
        }

        private async Task SetCopiesOrExternalLinks()
        {
            if (_viewModel.BibliographicDetailInformation == null)
            {
                // Without detail information the method returns before any mode is chosen, so
                // _extraItemsMode keeps its earlier value.
                return;
            }

            if (_viewModel.SelectedBib.EBib != null)
            {
                // Only these two vendor ids get a logo; any other vendor leaves the logo view
                // unchanged.
                switch (_viewModel.SelectedBib.EBib.VendorId)
                {
                    case "OVERDRIVE":
                        ImageService.Instance.LoadCompiledResource(GetString(Resource.Drawable.logo_overdrive)).Into(_eVendorLogoImageView);
                        break;
                    case "_3M":
                        ImageService.Instance.LoadCompiledResource(GetString(Resource.Drawable.logo_3m)).Into(_eVendorLogoImageView);
                        break;
                }
            }

            // Always loads the first 20 copies, from offset 0, before the list mode is chosen.
            await _viewModel.GetItemCopiesCommand(_viewModel.SelectedBib.RecordNumber, 0, 20, false);
            if(_viewModel.SelectedBib.RequestabilityType == RequestabilityTypes.None)
            {
                _extraItemsMode = ExtraItems.Hide;
                // Invisible hides the list but keeps its space in the layout.
                _bibCopiesListView.Visibility = ViewStates.Invisible;
            }
            else if ((_viewModel.BibCopies.Count > 0 && _viewModel.SelectedBib.RequestabilityType == RequestabilityTypes.RequestCopies) ||
                     _viewModel.SelectedBib.RequestabilityType == RequestabilityTypes.BothAndShowCopies && _viewModel.SelectedBib.IsPhysicalItem())
            {
                // This branch is taken for RequestCopies with at least one copy, or for
                // BothAndShowCopies on a physical item. Because && binds tighter than ||, the
                // physical check applies only to BothAndShowCopies.
                _extraItemsMode = ExtraItems.Copies;
                _bibCopiesListAdapter = new BibCopiesListAdapter(this, _viewModel.BibCopies, _viewModel.BibliographicDetailInformation.ItemCount);
                _bibCopiesListView.Adapter = _bibCopiesListAdapter;
            }
            else if ((_viewModel.SelectedBib.RequestabilityType == RequestabilityTypes.RequestTitle) ||
                     (_viewModel.SelectedBib.RequestabilityType != RequestabilityTypes.RequestCopies && _viewModel.SelectedBib.CanHaveExternalLinks()) ||
                     _viewModel.BibExternalLinks.Count > 0)
            {
                // This branch is taken for RequestTitle, for any other type except RequestCopies
                // that can have external links, or whenever any links are loaded. If no branch
                // matches, no adapter is set and the mode is left unchanged.
                _extraItemsMode = ExtraItems.ExternalLinks;
                var adapter = new BibExternalLinksListAdapter(this, _viewModel.BibExternalLinks);
                _bibCopiesListView.Adapter = adapter;
            }

            if ((_viewModel.SelectedBib.RequestabilityType != RequestabilityTypes.RequestCopies && _viewModel.SelectedBib.IsElectronicItem())
                || _extraItemsMode == ExtraItems.ExternalLinks)
            {
                // The no-copies text is dropped for electronic items that don't request copies,
                // and in links mode. Otherwise it becomes the list's empty view and appears when
                // the adapter has no rows.
                _noCopiesTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                _bibCopiesListView.EmptyView = _noCopiesTextView;
            }

            // The copies title bar appears only in copies mode.
            _copiesTitleBar.Visibility = _extraItemsMode == ExtraItems.Copies ? ViewStates.Visible : ViewStates.Gone;
        }

        private void BibCopiesListView_Scroll(object sender, AbsListView.ScrollEventArgs e)
        {
            View firstVisibleByIndex = _bibCopiesListView.GetChildAt(0);
            if (firstVisibleByIndex == null)
            {
                return;
            }

            // Estimates the scroll offset by treating every row as the same height as the first
            // visible one. For example, position 3, height 100 and top -40 give 300 + 40 = 340.
            int distanceFromFirstCellToTop = _bibCopiesListView.FirstVisiblePosition * firstVisibleByIndex.Height - firstVisibleByIndex.Top;
            if (distanceFromFirstCellToTop > _previousDistanceFromFirstCellToTop)
            {
                if (_block)
                {
                    _block = false;
                }
                else
                {
                    // After the first downward step the section is Gone, so later downward steps
                    // leave _shouldExpand true.
                    _shouldExpand = (_bibDetailLinearLayoutCollapse.Visibility != ViewStates.Visible);
                    _bibDetailLinearLayoutCollapse.Visibility = ViewStates.Gone;
                }
            }
            else if (distanceFromFirstCellToTop <= _previousDistanceFromFirstCellToTop)
            {
                // At the very top the section reopens, and _block makes the next increase in
                // offset be skipped once instead of collapsing it again.
                if (distanceFromFirstCellToTop == 0 && _shouldExpand)
                {
                    _bibDetailLinearLayoutCollapse.Visibility = ViewStates.Visible;
                    _block = true;
                }
            }

            // Stored so the next scroll event can tell the direction.
            _previousDistanceFromFirstCellToTop = distanceFromFirstCellToTop;
        }

        private void SetPlaceHoldButton()
        {
            // Enablement comes from the shared actions helper; the text colour marks the state,
            // with alpha 84 for enabled and 27 for disabled.
            if (_bibActionsHelper.CanPlaceHoldOnThisItem(_viewModel.SelectedBib))
            {
                EnablePlaceHoldButton();
            }
            else
            {
                DisablePlaceHoldButton();
            }
        }

        private void EnablePlaceHoldButton()
        {
            _placeHoldButton.Enabled = true;
            _placeHoldButton.SetTextColor(ColorHelper.GetColor(this, Resource.Color.black_alpha_84));
        }

        private void DisablePlaceHoldButton()
        {
            _placeHoldButton.Enabled = false;
            _placeHoldButton.SetTextColor(ColorHelper.GetColor(this, Resource.Color.black_alpha_27));
        }

        private void SetCheckoutButton()
        {
            if (_bibActionsHelper.CanCheckoutThisItem(_viewModel.SelectedBib))
            {
                _checkoutButton.Enabled = true;
                _checkoutButton.SetTextColor(ColorHelper.GetColor(this, Resource.Color.black_alpha_84));
            }
            else
            {
                _checkoutButton.Enabled = false;
                _checkoutButton.SetTextColor(ColorHelper.GetColor(this, Resource.Color.black_alpha_27));
            }

            // A disabled checkout button is hidden unless the record is an e-book from one of
            // these two vendors. If SelectedBib or EBib is null, the vendor check fails and the
            // button is hidden. Invisible keeps its layout space.
            if (!_checkoutButton.Enabled && _viewModel.SelectedBib?.EBib?.VendorId != "_3M" && 
                _viewModel.SelectedBib?.EBib?.VendorId != "OVERDRIVE")
            {
                _checkoutButton.Visibility = ViewStates.Invisible;
            }
        }

        private void SetSampleButton()
        {
            // The sample button is never hidden; only its enabled state and colour change.
            var showSampleButton = _bibActionsHelper.ShowSampleLink(_viewModel.SelectedBib);
            _sampleButton.Enabled = showSampleButton;
            _sampleButton.SetTextColor(ColorHelper.GetColor(this, showSampleButton ?
                                                           Resource.Color.black_alpha_84 : Resource.Color.black_alpha_27));
        }

        private void SetAvailability()
        {
            // Starts from the parser's status and applies overrides in order, so the last matching
            // rule wins.
            var availability = DependencyContainer.Container.Resolve<IBibAvailabilityParser>().GetStatus(_viewModel.SelectedBib);
            if (_extraItemsMode == ExtraItems.ExternalLinks && !_viewModel.SelectedBib.IsSupportedIntegratedEMaterial())
            {
                availability = BibAvailability.External;
                // In links mode, non-integrated e-material counts as External, or as None when no
                // links are loaded.
                if (_viewModel.BibExternalLinks.Count == 0)
                {
                    availability = BibAvailability.None;
                }
            }

            if (_viewModel.SelectedBib.RequestabilityType != RequestabilityTypes.RequestCopies)
            {
                if (_viewModel.SelectedBib.IsEBook() || _viewModel.SelectedBib.IsEAudio())
                {
                    // E-books and e-audio that are not integrated and whose requestability is
                    // neither RequestCopies nor None get the same External or None choice, based
                    // on the link count.
                    if (!_viewModel.SelectedBib.IsSupportedIntegratedEMaterial() && _viewModel.SelectedBib.RequestabilityType != RequestabilityTypes.None)
                    {
                        if (_viewModel.BibExternalLinks.Count > 0)
                        {
                            availability = BibAvailability.External;
                        }
                        else
                        {
                            availability = BibAvailability.None;
                        }
                    }
                }
            }

            // A status not listed here leaves the view's visibility and text unchanged.
            switch (availability)
            {
                case BibAvailability.None:
                    _availabilityTextView.Visibility = ViewStates.Gone;
                    break;
                case BibAvailability.Available:
                    _availabilityTextView.Visibility = ViewStates.Visible;
                    _availabilityTextView.Text = GetString(Resource.String.available_result_message);
                    break;
                case BibAvailability.NotAvailable:
                    _availabilityTextView.Visibility = ViewStates.Visible;
                    _availabilityTextView.Text = GetString(Resource.String.not_available_result_message);
                    break;
                case BibAvailability.External:
                    _availabilityTextView.Visibility = ViewStates.Visible;
                    _availabilityTextView.Text = GetString(Resource.String.external_message);
                    break;
                case BibAvailability.SeeStaff:
                    _availabilityTextView.Visibility = ViewStates.Visible;
                    _availabilityTextView.Text = GetString(Resource.String.see_staff_result_message);
                    break;
            }

            //just in case if the service returns is not checked out or is on hold but we already know it is
            if (_viewModel.SelectedBib.IsCheckedOut)
            {
                _availabilityTextView.Text = GetString(Resource.String.on_loan_message);
                _availabilityTextView.SetTextColor(ColorHelper.GetColor(this, Resource.Color.red_color_formly));
            }

            if (_viewModel.SelectedBib.IsOnHold)
            {
                _availabilityTextView.Text = GetString(Resource.String.on_hold_message);
                _availabilityTextView.SetTextColor(ColorHelper.GetColor(this, Resource.Color.red_color_formly));
            }
        }

        private void SetBibTypeImage(bool isCheckedOutOrOnHold)
        {
            var iconHelper = new IconHelper();
            // The helper returns a nullable resource id; null hides the icon but keeps its space.
            var icon = iconHelper.GetImageCode(_viewModel.SelectedBib.MaterialSubCategory, isCheckedOutOrOnHold);

            if (icon != null)
            {
                _bibTypeImageView.Visibility = ViewStates.Visible;
                _bibTypeImageView.SetImageResource(icon.Value);
            }
            else
            {
                _bibTypeImageView.Visibility = ViewStates.Invisible;
            }
        }
    }
}
