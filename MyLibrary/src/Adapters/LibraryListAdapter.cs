/*
 * Filters a fixed list of libraries by typed text and shows the matches with the matched part in
 * bold. The list shows nothing until Search is called with non-blank text. Search keeps the names
 * that contain the text case-insensitively and stores the match's start and end on each item. It
 * then sorts by match position and refreshes the list, and GetView uses those stored indices for
 * the bold span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Model.UI;
using Java.Lang;
using MyLibrary.Helpers;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters
{
    public class LibraryListAdapter : BaseAdapter<LibrarySearchableItem>
    {
        readonly Activity _context;

        /// <summary>
        /// The full list of libraries; Search filters it but never changes which items it holds.
        /// </summary>
        readonly List<LibrarySearchableItem> _libraries;

        /// <summary>
        /// The filtered, sorted subset that Count, the indexer and GetView read.
        /// </summary>
        List<LibrarySearchableItem> _displayItems;


        public override int Count => _displayItems.Count;

        public override LibrarySearchableItem this[int position] => _displayItems[position];

        public LibraryListAdapter(Activity context, List<LibrarySearchableItem> libraries)
        {
            _context = context;
            _libraries = libraries;
            _displayItems = new List<LibrarySearchableItem>();
        }

        public override long GetItemId(int position) => position;

        public override Java.Lang.Object GetItem(int position)
        {
            var id = _displayItems?[position].Id;
            // Returns the matching library's Id as a Java object, or null when it has no value.
            return id.HasValue ? (Java.Lang.Object)id.Value : null;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.list_item_library_name, parent, false);
            var item = _displayItems[position];

            if (item == null)
                return view;

            var libraryNameView = view.FindViewById<TextView>(Resource.Id.textView_library_name);
            var locationTextView = view.FindViewById<TextView>(Resource.Id.textView_library_location);

            // Bolds the characters from StartIndex to EndIndex, the part that matched the search.
            TextViewHelper.SetTextWithStyle(libraryNameView, item.Name, TypefaceStyle.Bold, item.StartIndex, item.EndIndex);
            locationTextView.Text = item.Location;
            return view;
        }
        
        public void Search(string searchText)
        {
            // Blank or whitespace input clears the matches instead of matching every library.
            if (searchText == string.Empty || string.IsNullOrWhiteSpace(searchText))
            {
                _displayItems.Clear();
            }
            else
            {
                _displayItems = _libraries.Where(item => item.Name.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
                foreach (var displayItem in _displayItems)
                {
                    // The indices are written onto the shared items themselves. For example, "lib"
                    // in "Public Library" gives StartIndex 7 and EndIndex 10.
                    displayItem.StartIndex = displayItem.Name.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase);
                    displayItem.EndIndex = displayItem.StartIndex + searchText.Length;
                }

                // Libraries whose match starts earlier come first, so a name beginning with the
                // text sorts above one that only contains it.
                _displayItems = _displayItems.OrderBy(library => library.StartIndex).ToList();
            }

            NotifyDataSetChanged();
        }
    }
}
