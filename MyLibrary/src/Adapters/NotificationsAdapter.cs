/*
 * Shows a list of notifications in a RecyclerView, drawing each one with the renderer whose Type
 * equals the notification's Type. The constructor registers three renderers, and each registered
 * type must be unique. Creating and binding a row both look up the renderer by type, and an
 * unmatched type throws. Clicks reported by a renderer's view holder come back through OnClick and
 * are raised as ItemClick with the row position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Innovative.MyLibrary.Domain.Model.Services;
using MyLibrary.Adapters.RecyclerViewComponents;
using Resource = MyLibrary.Resource;
using NotificationLevel = Innovative.MyLibrary.Domain.Model.Services.NotificationLevel;

namespace MyLibrary.Adapters
{
    public class NotificationsAdapter : RecyclerView.Adapter
    {
        private readonly Android.App.Activity _context;
        /// <summary>
        /// Raised with the position of a clicked row, for renderers that pass the click listener to
        /// their holders.
        /// </summary>
        public event EventHandler<int> ItemClick;

        private List<Notification> _notifications = new List<Notification>();
        private List<ViewRenderer> _renderers = new List<ViewRenderer>();

        public NotificationsAdapter(Android.App.Activity context)
        {
            _context = context;
            RegisterRenderer(new NotificationHeaderViewRenderer());
            RegisterRenderer(new NotificationViewRenderer());
            RegisterRenderer(new NotificationTappableViewRenderer());
        }

        public List<Notification> Notifications
        {
            get => _notifications;
            // Replacing the list refreshes every row.
            set
            {
                _notifications = value;
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => _notifications.Count;

        public override long GetItemId(int position) => position;

        /// <summary>
        /// The notification's own Type is the view type, so it must match one of the registered
        /// renderers.
        /// </summary>
        public override int GetItemViewType(int position) => _notifications[position].Type;

        /// <summary>
        /// A second renderer with a Type already registered throws instead of replacing the first.
        /// </summary>
        public void RegisterRenderer(ViewRenderer renderer)
        {
            var type = renderer.Type;
            if (_renderers.FirstOrDefault(r => r.Type == type) == null)
                _renderers.Add(renderer);
            else
                throw new Exception("ViewRenderer already exist with this type: " + type);
        }

        private void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            ViewRenderer renderer = _renderers.FirstOrDefault(r => r.Type == viewType);
            if (renderer != null)
                return renderer.CreateViewHolder(parent, OnClick);
            throw new Exception("Not supported Item View Type: " + viewType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = _notifications[position];
            // Looks the renderer up again by the item's Type rather than by the holder, so the
            // item and holder must agree on type.
            var renderer = _renderers.FirstOrDefault(r => r.Type == item.Type);
            if (renderer != null)
                renderer.BindView(item, holder, _context);
            else
                throw new Exception("Not supported View Holder: " + holder);
        }
    }
}
