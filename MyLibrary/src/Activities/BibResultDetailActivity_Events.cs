/*
 * Handles input on the detail screen. The checkout and hold buttons log analytics and then start
 * their request. The sample button opens the e-book's sample link in an outside viewer. Taps in
 * the shared list either load more copies or open an external link, depending on the
 * _extraItemsMode chosen when the UI was built. Back and the toolbar Home button both leave
 * through ReturnToBibResultsActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MyLibrary.Adapters;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace MyLibrary.Activities
{
    public partial class BibResultDetailActivity
    {
        /// <summary>
        /// Event handlers must be async void. The begin analytics are sent before the request, so
        /// they are recorded even if the request fails.
        /// </summary>
        private async void CheckoutButton_Click(object sender, EventArgs e)
        {
            SendAnalytics("ML_CHECKOUTS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "begin_checkout"), "action");
            // Uses the button's current label as the analytics source.
            SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", _checkoutButton.Text), "source");
            await CheckoutItem();
        }

        private async void PlaceHoldButton_Click(object sender, EventArgs e)
        {
            SendAnalytics("ML_HOLDS", string.Format("[{0}].[{1}]", GetAnalyticsScreenName(), "begin_place_hold"), "action");
            SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "button", _placeHoldButton.Text), "source");
            await PlaceHoldItem();
        }

        private void SampleButton_Click(object sender, EventArgs e)
        {
            var openSampleTask = new Intent(Intent.ActionView, Android.Net.Uri.Parse(_viewModel.SelectedBib.EBib.SampleLink));
            StartActivity(openSampleTask);
        }

        private async void BibCopiesListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            switch (_extraItemsMode)
            {
                case ExtraItems.Copies:
                    var itemCopy = _viewModel.BibCopies[e.Position];
                    // A copy whose call number is "ShowMoreHolder" is a placeholder row, and it
                    // only acts when it is the last item.
                    if (itemCopy.CallNumber == "ShowMoreHolder" && itemCopy == _viewModel.BibCopies.Last())
                    {
                        // The placeholder is removed first, so the count becomes the offset of the
                        // next page. For example, 20 copies plus the placeholder makes 21 rows;
                        // after removal the count is 20, so the next 20 copies are requested
                        // starting at 20.
                        _viewModel.BibCopies.Remove(itemCopy);
                        await _viewModel.GetItemCopiesCommand(_viewModel.SelectedBib.RecordNumber, _viewModel.BibCopies.Count, 20, true);
                        // Refreshes the adapter on the UI thread after the await.
                        RunOnUiThread(UpdateBibCopies);
                    }
                    break;
                case ExtraItems.ExternalLinks:
                    var externalLink = _viewModel.BibExternalLinks[e.Position];
                    var openExternalLinkIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(externalLink.Uri));
                    // Uses the link's public note as the analytics label, or a fixed string when
                    // the note is empty.
                    SendAnalytics("ML_ACTION", string.Format("[{0}].[{1}].[{2}]", GetAnalyticsScreenName(), "856_URL", string.IsNullOrEmpty(externalLink.PublicNote) ? GetString(Resource.String.no_public_note) : externalLink.PublicNote), "source");
                    StartActivity(openExternalLinkIntent);
                    break;
            }
        }

        private void UpdateBibCopies()
        {
            if (_bibCopiesListView.Adapter != null)
            {
                // The total item count from the detail information goes to the adapter along with
                // the copies loaded so far.
                _bibCopiesListAdapter.BibCopiesItemsChanged(_viewModel.BibCopies, _viewModel.BibliographicDetailInformation.ItemCount);
                _bibCopiesListAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Uses the same exit as the Home button, so the result is set whichever way the user
        /// leaves.
        /// </summary>
        public override void OnBackPressed()
        {
            ReturnToBibResultsActivity();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ReturnToBibResultsActivity();
                    break;
            }

            // The base call still runs after Home has been handled.
            return base.OnOptionsItemSelected(item);
        }
    }
}
