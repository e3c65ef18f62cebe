/*
 * Renders notification rows that respond to taps. CreateViewHolder inflates the tappable layout
 * and passes the click listener to a NotificationTappableViewHolder, which attaches it to the
 * row's card. BindView then copies the notification's message text into that holder. A tap calls
 * the listener with the row's adapter position.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using Android.Content;
using Android.Views;
using Android.Widget;
using MyLibrary.Droid.Source.Adapters;

namespace MyLibrary.Adapters.RecyclerViewComponents
{
    public class NotificationTappableViewRenderer : ViewRenderer
    {
        public override int Type => (int)NotificationType.Tappable;

        public override RecyclerView.ViewHolder CreateViewHolder(ViewGroup parent, Action<int> listener)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.notification_tappable_renderer, parent, false);
            return new NotificationTappableViewHolder(view, listener);
        }

        public override void BindView(Innovative.MyLibrary.Domain.Model.Services.Notification model, RecyclerView.ViewHolder holder,
            Context context) {
            // Holders of other types and null models are skipped, and nothing in the row changes.
            if (!(holder is NotificationTappableViewHolder viewHolder) || model == null) return;
            viewHolder.Message.Text = model.MessageText;
        }
    }

    public class NotificationTappableViewHolder : RecyclerView.ViewHolder
    {
        public TextView Message { get; private set; }

        public AndroidX.CardView.Widget.CardView CardView { get; private set; }

        public NotificationTappableViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            Message = itemView.FindViewById<TextView>(Resource.Id.notification_message_renderer_message);
            CardView =
                itemView.FindViewById<AndroidX.CardView.Widget.CardView>(
                    Resource.Id.notification_message_renderer_card_view);
            
            // AdapterPosition is read when the tap happens rather than captured here, so the index
            // stays current after items move; it can be NoPosition (-1) for a row that is being
            // removed. If the layout has no card view, subscribing here throws.
            CardView.Click += (sender, e) => listener(base.AdapterPosition);
        }

    }
}
