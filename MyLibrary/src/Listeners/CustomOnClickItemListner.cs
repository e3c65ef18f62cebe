/*
 * Wraps a plain Action as an Android click listener, invoking it on each click when it is set.
 */
using System;
using Android.Views;
using Java.Lang;

namespace MyLibrary.Listeners
{
    public class CustomOnClickItemListner : Java.Lang.Object, View.IOnClickListener
    {
        public Action HandleOnClick { get; set; }

        public void OnClick(View v)
        {
            HandleOnClick?.Invoke();
        }
    }
}
