/*
 * Shows the current library's social media links as a grid, and a tap opens the chosen link in
 * WebPageActivity. OnCreate starts InitView on a background task. InitView fetches the library
 * through the view model and, on success, builds the adapter, the spacing decorator and the grid
 * layout on the UI thread. Links come from the fetched library, or from
 * AppSettingsManager.LibrarySocialLinks when those are null or empty. The click handler repeats
 * the same choice so that positions line up with the grid.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using static Innovative.MyLibrary.Domain.Resourses.Consts;
using MyLibrary.Adapters;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using MyLibrary.ViewModels;

namespace MyLibrary.Activities
{
    [Activity(Label = "Info", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class SocialMediaListActivity : BaseDrawerItemActivity
    {
        private RecyclerView _view;
        /// <summary>
        /// Created in the constructor; it holds Library once FetchLibraryCommand has run.
        /// </summary>
        private readonly LibraryDetailsViewModel _viewModel;

        protected override int LayoutResource => Resource.Layout.ActivitySocialMedia;

        public SocialMediaListActivity()
        {
           _viewModel = new LibraryDetailsViewModel();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetString(Resource.String.global_msg_label_info);
            base.OnCreate(savedInstanceState);

            _view = FindViewById<RecyclerView>(Resource.Id.socialmed_recyclerview);
            // The task is discarded, so OnCreate returns before the fetch completes.
            _ = Task.Run(async () => { await InitView(); });
        }

        private void SocialMediaListAdapter_ItemClick(object sender, int position)
        {
            // position indexes the same links the grid was filled from, including the stored
            // fallback list.
            var links = _viewModel?.Library?.SocialMediaLinks;
            if (links == null || links.Count() == 0)
            {
                links = AppSettingsManager.LibrarySocialLinks;
            }
            var socialMedData = links?.ElementAtOrDefault(position);
            SendAnalytics("ML_SOCIAL_MEDIA", socialMedData?.GetDisplayValue(), "name");

            var i = new Intent(this, typeof(WebPageActivity));
            i.PutExtra("Title", socialMedData?.GetDisplayValue());
            i.PutExtra("Url", CutUrl(socialMedData?.Url));
            StartActivity(i);
        }

        /// <summary>
        ///     Pinterest is special here, for some reason it sends "pinterest://" in urls.
        /// </summary>
        private string CutUrl(string val)
        {
            // A leading prefix is removed; a null value comes back as an empty string.
            var pinterestUrlPrefix = "pinterest://";
            string url = val ?? string.Empty;
            if (url.StartsWith(pinterestUrlPrefix))
            {
                url = url.Substring("pinterest://".Length);
            }
            return url;
        }

        /// <summary>
        /// If the fetch fails, it returns right after hiding the loading indicator and shows
        /// nothing. The grid is filled only when the view model holds a Library, even when the
        /// fallback list has items.
        /// </summary>
        private async Task InitView()
        {
            MsgHelper.ShowLoading(null);
            var isSuccess = await _viewModel.FetchLibraryCommand(AppSettingsManager.CurrentLibraryId);
            MsgHelper.HideLoading();
            if (!isSuccess) return;
            RunOnUiThread(() =>
            {
                var links = _viewModel?.Library?.SocialMediaLinks;
                if (links == null || links.Count() == 0) 
                {
                    links = AppSettingsManager.LibrarySocialLinks;
                }
                var pixelSize = Resources.GetDimensionPixelSize(Resource.Dimension.social_media_width);

                var horizontalSpacing = Resources.GetDimensionPixelSize(Resource.Dimension.social_media_horizontal_spacing);

                // Density relative to the 160 dpi baseline; for example, 480 dpi gives 3, so a
                // horizontal spacing of 48 px becomes 16 for the decorator, while spanCount below
                // uses the raw pixel sizes.
                var scalingFactor = (int)Resources.DisplayMetrics.DensityDpi / 160f;

                var spacing = (int)Math.Round(horizontalSpacing / scalingFactor);

                // Columns that fit the measured width. For example, 1080 px divided by (150 + 24)
                // gives 6. A view not laid out yet has width 0, which falls back to 1 column.
                var spanCount =  Math.Max(1, _view.Width/ (pixelSize + horizontalSpacing));

                var itemDecorator = new GridSpacingItemDecorator(spanCount, spacing, true);
                if (_viewModel.Library != null)
                {
                    var adapter = new SocialMediaListAdapter(links);
                    adapter.ItemClick += SocialMediaListAdapter_ItemClick;
                    _view.AddItemDecoration(itemDecorator);
                    _view.SetAdapter(adapter);
                    _view.SetLayoutManager(new GridLayoutManager(this, spanCount));
                }
            });
        }
    }
}
