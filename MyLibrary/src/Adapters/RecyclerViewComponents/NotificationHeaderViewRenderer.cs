/*
 * Renders header rows of a notification list and defines a holder for message rows. Type returns
 * the Header value of NotificationType as an int, and that int is the view-type key for this
 * renderer. CreateViewHolder inflates the header layout and wraps it in a holder. BindView then
 * writes the notification's message text into that holder's title, so CreateViewHolder must have
 * produced the holder first. NotificationViewHolder caches the message, two date and duration text
 * views, and the card from its row layout.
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
    public class NotificationHeaderViewRenderer : ViewRenderer
    {
        public override int Type => (int)NotificationType.Header;

        /// <summary>
        /// The click listener is not passed on, so header rows get no click handling.
        /// </summary>
        public override RecyclerView.ViewHolder CreateViewHolder(ViewGroup parent, Action<int> listener)
        {
            // attachToRoot is false because RecyclerView adds the returned view to the parent
            // itself; passing parent still lets the layout's parameters resolve against it.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.notification_header_renderer, parent, false);
            return new NotificationHeaderViewHolder(view);
        }

        public override void BindView(Innovative.MyLibrary.Domain.Model.Services.Notification model, RecyclerView.ViewHolder holder,
            Context context) {
            // A holder of any other type, or a null model, returns early and leaves the row's
            // current text unchanged.
            if (!(holder is NotificationHeaderViewHolder viewHolder) || model == null) return;
            viewHolder.Title.Text = model.MessageText;
        }
    }

    public class NotificationViewHolder : RecyclerView.ViewHolder
    {
        public TextView Message { get; private set; }

        public TextView Duration { get; private set; }

        public TextView From { get; private set; }

        public TextView To { get; private set; }

        public AndroidX.CardView.Widget.CardView CardView { get; private set; }

        public NotificationViewHolder(View itemView) : base(itemView)
        {
            Message = itemView.FindViewById<TextView>(Resource.Id.notification_message_renderer_message);
            // From is bound to the row's start-date view and To to its end-date view.
            From = itemView.FindViewById<TextView>(Resource.Id.notification_message_renderer_date);
            To = itemView.FindViewById<TextView>(Resource.Id.notification_message_renderer_to_date);
            Duration = itemView.FindViewById<TextView>(Resource.Id.notification_message_renderer_duration);
            CardView =
                itemView.FindViewById<AndroidX.CardView.Widget.CardView>(
                    Resource.Id.notification_message_renderer_card_view);
        }
    }
}
