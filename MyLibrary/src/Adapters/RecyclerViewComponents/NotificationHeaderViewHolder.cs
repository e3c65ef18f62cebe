/*
 * Caches the title TextView of an inflated notification header row, so a renderer can set its text
 * without looking the view up again on each bind.
 */
using AndroidX.RecyclerView.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using Android.Graphics;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace MyLibrary.Adapters.RecyclerViewComponents
{
    public class NotificationHeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; private set; }

        public NotificationHeaderViewHolder(View itemView) : base(itemView)
        {
            // The lookup runs once per holder; a layout without this id leaves Title null.
            Title = itemView.FindViewById<TextView>(Resource.Id.notification_header_renderer_title);
        }
    }
}
