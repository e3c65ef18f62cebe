/*
 * Contract for a notification row type: its view type id, how to create its view holder and how to
 * bind a notification to it.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Innovative.MyLibrary.Domain.Model.Services;

namespace MyLibrary.Adapters.RecyclerViewComponents
{
    public abstract class ViewRenderer
    {
        public abstract int Type { get; }

        public abstract RecyclerView.ViewHolder CreateViewHolder(ViewGroup parent, Action<int> listener);

        public abstract void BindView(Notification model, RecyclerView.ViewHolder holder, Context context);
    }
} 
