/*
 * Shows social media links as icon-and-text rows in a RecyclerView and raises ItemClick with the
 * position of a tapped row. Each view holder subscribes to its view's click once, when created. It
 * reports the holder's adapter position at tap time, so the position matches the current layout
 * after rows move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Extensions;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters
{
    public class SocialMediaListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        /// <summary>
        /// The adapter reads its items by position from this collection.
        /// </summary>
        readonly IReadOnlyCollection<SocialMediaLink> _links;

        public SocialMediaListAdapter(IReadOnlyCollection<SocialMediaLink> links)
        {
            _links = links;
        }

        public override int ItemCount => _links.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The icon id is looked up for the link at this position.
            var iconResourceId = _links.ElementAtOrDefault(position).GetIconResourceId();
            var viewHolder = (ViewHolder)holder;
            // The display text is null when no link exists at this position.
            viewHolder.SocialMediaLinkTextView.Text = _links.ElementAtOrDefault(position)?.GetDisplayValue();
            viewHolder.SocialMediaLinkImageView.SetImageResource(iconResourceId);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_social_media_icon, parent, false);
            var viewHolder = new ViewHolder(itemView, OnItemClick);
            return viewHolder;
        }

        void OnItemClick(int position) => ItemClick?.Invoke(this, position);

        public class ViewHolder : RecyclerView.ViewHolder
        {
            readonly Action<int> _itemClickHandler;

            public ImageView SocialMediaLinkImageView { get; set; }
            public TextView SocialMediaLinkTextView { get; set; }

            public ViewHolder(View view, Action<int> itemClickHandler = null) : base(view)
            {
                SocialMediaLinkImageView = view.FindViewById<ImageView>(Resource.Id.image_view_social_media_link);
                SocialMediaLinkTextView = view.FindViewById<TextView>(Resource.Id.text_view_social_media_link);
                _itemClickHandler = itemClickHandler;
                view.Click += View_Click;
            }

            /// <summary>
            /// AdapterPosition is read at tap time, not captured at bind, so a recycled holder
            /// reports the row it currently shows.
            /// </summary>
            void View_Click(object sender, EventArgs e) => _itemClickHandler?.Invoke(AdapterPosition);
        }
    }
}
