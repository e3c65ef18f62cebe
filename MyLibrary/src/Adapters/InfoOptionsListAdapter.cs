/*
 * Shows a fixed list of option view models as rows with a name and a value, using the
 * SettingsCellView layout. A ViewHolder stored in each row's Tag caches the two TextViews, so
 * recycled rows skip the FindViewById lookups.
 */
using System.Collections.Generic;
using System.Linq;

using Android.Widget;
using Android.App;
using Android.Views;

using MyLibrary.ViewModels;

namespace MyLibrary.Adapters
{
    public class InfoOptionsListAdapter : BaseAdapter<InfoOptionViewModel>
    {
        public Activity Context { get; }
        public IList<InfoOptionViewModel> Options { get; }

        public InfoOptionsListAdapter(Activity context, IEnumerable<InfoOptionViewModel> options) : base()
        {
            Context = context;
            // ToList takes a snapshot, so later changes to the source sequence are not shown. A
            // null sequence throws ArgumentNullException here.
            Options = options.ToList();
        }

        public override int Count
        {
            get { return Options.Count; }
        }

        public override InfoOptionViewModel this[int position]
        {
            // ElementAtOrDefault returns null for a position outside the list instead of throwing.
            get { return Options.ElementAtOrDefault(position); }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.SettingsCellView, null /* no parent */);
            // A recycled view's Tag is expected to hold a ViewHolder, which is set below whenever
            // a view is first created.
            var holder = convertView == null ? new ViewHolder() : (ViewHolder)convertView.Tag;
            if (convertView == null)
            {
                holder.OptionNameTextView = view.FindViewById<TextView>(Resource.Id.optionTextView);
                holder.VersionTextView = view.FindViewById<TextView>(Resource.Id.versionTextView);
            }
            view.Tag = holder;

            holder.OptionNameTextView.Text = this[position].Name;
            holder.VersionTextView.Text = this[position].Value;

            return view;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only accepts Java objects.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public TextView OptionNameTextView { get; set; }
            public TextView VersionTextView { get; set; }
        }
    }
}
