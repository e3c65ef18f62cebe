/*
 * Shows each location in the given collection as a row holding its name, and inflates the row
 * layout only when the list supplies no recycled view. Count and the indexer read the caller's
 * collection directly, so the adapter keeps no copy of it.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters
{
    /// <summary>
    /// Adapter listing location names for a record.
    /// </summary>
    public class BibLocationsListAdapter : BaseAdapter<Location>
    {
        readonly Activity _context;
        readonly ObservableCollection<Location> _locations;
        /// <summary>
        /// Stored from the constructor but never read in GetView.
        /// </summary>
        readonly string _selectedLocation;

        public override int Count => _locations.Count;

        public override Location this[int position] => _locations[position];

        public BibLocationsListAdapter(Activity context, ObservableCollection<Location> locations, string selectedLocation = null)
        {
            _context = context;
            _locations = locations;
            _selectedLocation = selectedLocation;
        }

        /// <summary>
        /// The row position doubles as the item id, so an item's id changes if the collection is
        /// reordered.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused as is; only its name text is rewritten below.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.list_item_bib_location, parent, false);
            var locationTextView = view.FindViewById<TextView>(Resource.Id.textView_location_name);

            var locationRecord = _locations[position];

            // A null record leaves the recycled view's old name in place.
            if (locationRecord != null)
            {
                locationTextView.Text = locationRecord.Name;
            }

            return view;
        }
    }
}
