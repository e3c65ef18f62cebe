/*
 * Renders a maintenance notification card (view type 1) with its message, local start and stop
 * times, and a duration built from the UTC difference. A card whose maintenance has started gets
 * an alternate background. Its original background is kept in the card's Tag so a recycled card
 * can get it back.
 */
using System;
using System.Text;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Helpers;
using Resource = MyLibrary.Resource;

namespace MyLibrary.Adapters.RecyclerViewComponents
{
    public class NotificationViewRenderer : ViewRenderer
    {
        public override int Type => 1;

        /// <summary>
        /// The click listener is not used, so cards of this type raise no item clicks.
        /// </summary>
        public override RecyclerView.ViewHolder CreateViewHolder(ViewGroup parent, Action<int> listener)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_notification, parent, false);
            return new NotificationViewHolder(view);
        }

        public override void BindView(Notification model, RecyclerView.ViewHolder holder, Context context)
        {
            if (holder is NotificationViewHolder vh && model != null)
            {
                vh.Message.Text = model.MessageText;
                var fromDate = DateTimeHelper.ConvertToDeviceShortDateFormat(model.MaintStartDateLocal);
                var fromTime = DateTimeHelper.ConvertToDeviceTimeFormat(model.MaintStartDateLocal);
                vh.From.Text = string.Format(context.GetString(Resource.String.profile_notifications_from), $"{fromDate} {fromTime}");
                var toDate = DateTimeHelper.ConvertToDeviceShortDateFormat(model.MaintStopDateLocal);
                var toTime = DateTimeHelper.ConvertToDeviceTimeFormat(model.MaintStopDateLocal);
                vh.To.Text = string.Format(context.GetString(Resource.String.profile_notifications_to), $"{toDate} {toTime}");
                // The duration is taken from the UTC times, so a clock change between the two
                // local times does not skew it.
                vh.Duration.Text = CalculateDuration(model.MaintStopDateUtc-model.MaintStartDateUtc, context);
                // Once maintenance has started the card gets the alternate background; otherwise
                // the card's original background is restored.
                if (vh.CardView.Tag == null)
                    vh.CardView.Tag = vh.CardView.CardBackgroundColor;
                if (DateTime.Now > model.MaintStartDateLocal)
                {
                    vh.CardView.SetCardBackgroundColor(ContextCompat.GetColor(context, Resource.Color.mobile_alt_white));
                }
                else
                {
                    vh.CardView.SetCardBackgroundColor(vh.CardView.Tag.JavaCast<ColorStateList>());
                }
            }
        }

        /// <summary>
        /// Adds only the non-zero day, hour and minute parts after the prefix. For example, 1 day 2
        /// hours 0 minutes gives the prefix plus the days and hours parts. Seconds are ignored, and
        /// a span under one minute or a negative span yields only the prefix.
        /// </summary>
        private string CalculateDuration(TimeSpan duration, Context context)
        {
            var builder = new StringBuilder(context.GetString(Resource.String.profile_notifications_duration));
            if (duration.Days>0)
                builder.Append(string.Format(context.GetString(Resource.String.profile_notifications_duration_days), duration.Days.ToString()));
            if (duration.Hours>0)
                builder.Append(string.Format(context.GetString(Resource.String.profile_notifications_duration_hours), duration.Hours.ToString()));
            if (duration.Minutes > 0)
                builder.Append(string.Format(context.GetString(Resource.String.profile_notifications_duration_minutes), duration.Minutes.ToString()));
            return builder.ToString();
        }
    }
}
