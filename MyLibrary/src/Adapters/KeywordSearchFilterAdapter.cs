/*
 * Backs a single-choice list of material-type filter options. Each row is labelled with the
 * option's SecondaryMaterialTypeCategory and shows a check-mark image only on the row equal to
 * SelectedItem. Setting SelectedItem redraws the list through NotifyDataSetChanged. Callers read
 * options through the indexer or GetMaterialItem, because GetItem returns null.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Domain.Utilities;
using MyLibrary.Listeners;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Android.App;

namespace MyLibrary.Adapters
{
    public class KeywordSearchFilterAdapter : BaseAdapter 
    {
        readonly Activity _context;
        List<MaterialTypeMapApiModel> _filterOptions;
        /// <summary>
        /// Defaults to 0, so the first option is marked until a selection is set.
        /// </summary>
        int _currentSelectedItem;

        public int SelectedItem { get { return _currentSelectedItem; } set { _currentSelectedItem = value;NotifyDataSetChanged(); } }

        public override int Count => _filterOptions.Count;
        public MaterialTypeMapApiModel this[int position] => _filterOptions[position];

        public KeywordSearchFilterAdapter(Activity context, List<MaterialTypeMapApiModel> filterOptions) : base()
        {
            _context = context;
            _filterOptions = filterOptions;
        }

        /// <summary>
        /// Swaps the option list without notifying the list view; the caller must trigger a redraw.
        /// </summary>
        public void SearchResultItemsChanged(System.Collections.Generic.List<MaterialTypeMapApiModel> findResults)
        {
            _filterOptions = findResults;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled rows are reused as they are. A freshly inflated view that is not a
            // RelativeLayout becomes null through the cast, and the method then returns null.
            var view = (convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.KeywordSearchFilterSingleItem2, parent, false) as RelativeLayout);
            if (view == null) return null;

            var label = view.FindViewById<TextView>(Resource.Id.keywordTxt);
            var checkMark = view.FindViewById<ImageView>(Resource.Id.chipItemdeleteBtn);

            // Invisible, unlike Gone, keeps the image's space in the layout on unselected rows.
            checkMark.Visibility = (position == SelectedItem) ? ViewStates.Visible : ViewStates.Invisible;
            label.Text = _filterOptions[position].SecondaryMaterialTypeCategory;

            view.Tag = position;

            return view;
        }

        

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public MaterialTypeMapApiModel GetMaterialItem(int position)
        {
            return _filterOptions[position];
        }
    }
}
