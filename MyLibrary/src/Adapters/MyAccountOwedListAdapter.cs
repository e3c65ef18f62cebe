/*
 * Binds each fine or charge owed on the account to a row with a title, author, charge type, amount
 * and a book-jacket image. The text fields are set synchronously. The jacket is fetched in the
 * background through the book-jacket helper when the fine has an ISBN; otherwise the helper's
 * placeholder is shown. After a load, an image that is too small is replaced by the placeholder.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Autofac;
using FFImageLoading.Views;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services;
using Java.Lang;
using MyLibrary.Extensions;
using MyLibrary.Helpers;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters
{
    public class MyAccountOwedListAdapter : BaseAdapter<Fine>
    {
        private readonly Activity _context;
        private readonly ObservableCollection<Fine> _fines;
        /// <summary>
        /// Resolved from the app's container; loads jackets and placeholders into the row's image
        /// view.
        /// </summary>
        private readonly IBookjaketsHelper _bookjaketsHelper = DependencyContainer.Container.Resolve<IBookjaketsHelper>();

        public override Fine this[int position] => _fines[position];
        public override int Count => _fines.Count;
        
        public MyAccountOwedListAdapter(Activity context, ObservableCollection<Fine> fines)
        {
            _context = context;
            _fines = fines;
        }

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.list_item_owed_fine, parent, false);

            var owedImageView = view.FindViewById<ImageViewAsync>(Resource.Id.imageView_owed);
            var fineTitleTextView = view.FindViewById<TextView>(Resource.Id.textView_owed_title);
            var fineAuthorTextView = view.FindViewById<TextView>(Resource.Id.textView_owed_author);
            var fineFormatTextView = view.FindViewById<TextView>(Resource.Id.textView_owed_format);
            var fineAmountTextView = view.FindViewById<TextView>(Resource.Id.textView_owed_amount);

            var fine = _fines[position];
            
            if (fine == null)
                return view;

            // Charges without a title fall back to their description.
            fineTitleTextView.SetTextAndVisibility(string.IsNullOrWhiteSpace(fine.Title) ? fine.Description : fine.Title);
            fineAuthorTextView.SetTextAndVisibility(fine.Author);
            fineFormatTextView.SetTextAndVisibility(fine.ChargeTypeDisplay);
            // Formats the total as currency in the current culture.
            fineAmountTextView.SetTextAndVisibility($"{fine.TotalAmount:C}");
            
            if (string.IsNullOrWhiteSpace(fine.Isbn))
            {
                _bookjaketsHelper.LoadPlaceholder(owedImageView);
                return view;
            }

            // The jacket load runs on a background task, so GetView returns at once and the image
            // appears later.
            Task.Run(async () =>
            {
                try
                {
                    // The callback runs after the image is set and inspects the drawable now held
                    // by the view.
                    await _bookjaketsHelper.LoadBookjaketAsync(fine.Isbn, owedImageView, () =>
                    {
                        var intrinsicWidth = owedImageView.Drawable.IntrinsicWidth;
                        var intrinsicHeight = owedImageView.Drawable.IntrinsicHeight;
                        // An image 10 pixels or less on either side, such as a 1x1 image, is
                        // treated as missing and replaced by the placeholder.
                        if (intrinsicHeight <= 10 || intrinsicWidth <= 10)
                        {
                            _bookjaketsHelper.LoadPlaceholder(owedImageView);
                        }

                    });
                }
                catch (System.Exception)
                {
                }

            });

            return view;
        }
    }
}
