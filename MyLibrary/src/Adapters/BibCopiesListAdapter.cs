/*
 * Feeds an Android list with a record's copies, each row showing location, call number and a
 * status text from the resolved ICopyStatusParser. When the known total exceeds the loaded copies,
 * a placeholder copy whose text fields are all "ShowMoreHolder" is appended to the collection the
 * caller passed in. GetView renders that placeholder with the show-more layout instead of a copy
 * row.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using System.Collections.ObjectModel;
using Innovative.MyLibrary.Domain.Interfaces.Utilities;
using Autofac;
using Innovative.MyLibrary.Services;
using System.Linq;
using Innovative.MyLibrary.Domain.Extensions;

namespace MyLibrary.Adapters
{
    public class BibCopiesListAdapter : BaseAdapter<ItemCopy>
    {
        readonly Activity _context;
        /// <summary>
        /// Not readonly because BibCopiesItemsChanged swaps in a new collection. The adapter shares
        /// this instance with its caller, so the caller also sees the placeholder that gets
        /// appended.
        /// </summary>
        ObservableCollection<ItemCopy> _bibCopies;

        readonly ICopyStatusParser _copyStatusParser;

        public override int Count => _bibCopies.Count;
        public override ItemCopy this[int position] => _bibCopies[position];        

        public BibCopiesListAdapter(Activity context, ObservableCollection<ItemCopy> bibCopies, int totalCopies)
        {

            _context = context;
            _bibCopies = bibCopies;
            _copyStatusParser = DependencyContainer.Container.Resolve<ICopyStatusParser>();

            //Add Dummy Copy to add Show more column in bottom
            if (totalCopies > bibCopies.Count)
            {
                // Example: totalCopies 12 with 10 loaded copies gives 11 rows, the last being the
                // placeholder; equal counts add nothing.
                var newItem = new ItemCopy()
                {
                    CallNumber = "ShowMoreHolder",
                    LocationCode = "ShowMoreHolder",
                    LocationDesc = "ShowMoreHolder",
                    Status = new ItemCopyStatus()
                };
                _bibCopies.Add(newItem);
            }
        }

        /// <summary>
        /// Replaces the collection and applies the same placeholder rule as the constructor; it
        /// does not itself call NotifyDataSetChanged.
        /// </summary>
        public void BibCopiesItemsChanged(ObservableCollection<ItemCopy> bibCopies, int totalCopies)
        {
            _bibCopies = bibCopies;
            if (totalCopies > bibCopies.Count)
            {
                var newItem = new ItemCopy()
                {
                    CallNumber = "ShowMoreHolder",
                    LocationCode = "ShowMoreHolder",
                    LocationDesc = "ShowMoreHolder",
                    Status = new ItemCopyStatus()
                };
                _bibCopies.Add(newItem);
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;

            var bibCopy = _bibCopies[position];

            // The placeholder is recognised only when it is also the last element, so a real copy
            // with that call number elsewhere still gets a normal row.
            if (bibCopy.CallNumber == "ShowMoreHolder" && bibCopy == _bibCopies.Last())
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.item_show_more, parent, false);

            }
            else
            {
                // A fresh view is inflated for every row, and convertView is not reused.
                view = _context.LayoutInflater.Inflate(Resource.Layout.item_bib_copy, parent, false);
                TextView locationText = view.FindViewById<TextView>(Resource.Id.Location);
                TextView callNumberText = view.FindViewById<TextView>(Resource.Id.CallNumber);
                TextView statusText = view.FindViewById<TextView>(Resource.Id.Status);

                locationText.Text = bibCopy.LocationDesc;

                // A call number that is null, empty or the text "null" in any casing hides the
                // call-number view instead of showing it.
                if (string.IsNullOrEmpty(bibCopy.CallNumber) || bibCopy.CallNumber.ToLowerInvariant() == "null")
                {
                    callNumberText.Visibility = ViewStates.Gone;
                }
                else
                {
                    callNumberText.Text = bibCopy.CallNumber;
                }

                statusText.Text = _copyStatusParser.GetStatus(bibCopy.Status);
            }

            return view ?? convertView;
        }

    }
}
