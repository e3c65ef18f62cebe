/*
 * Binds each external link of a bibliographic record to a single-text row, reusing a recycled row
 * view when the list supplies one. The row shows the link's public note, or a stock "no title"
 * string when that note leaves the text empty.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters
{
    public class BibExternalLinksListAdapter : BaseAdapter<ExternalLinkList>
    {
        /// <summary>
        /// Supplies the layout inflater and the fallback string resource.
        /// </summary>
        readonly Activity _context;
        readonly ObservableCollection<ExternalLinkList> _bibExternalLinks;

        public override int Count => _bibExternalLinks.Count;

        public override ExternalLinkList this[int position] => _bibExternalLinks[position];

        public BibExternalLinksListAdapter(Activity context, ObservableCollection<ExternalLinkList> bibExternalLinks)
        {
            _context = context;
            _bibExternalLinks = bibExternalLinks;
        }

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The inflated view is not attached to the parent here; the list view attaches it
            // itself.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.list_item_bib_external_link, parent, false);
            var linkTextView = view.FindViewById<TextView>(Resource.Id.textView_link_title);

            var linkRecord = _bibExternalLinks[position];

            if (linkRecord != null)
            {
                linkTextView.Text = linkRecord.PublicNote;
            }
            // Checks the view's text rather than the record, so the fallback covers both an empty
            // public note and a null record.
            if (linkTextView.Text is null || linkTextView.Text.Length <= 0)
            {
                linkTextView.Text = _context.GetString(Resource.String.no_external_link_title_1);
            }

            return view;
        }
    }
}
