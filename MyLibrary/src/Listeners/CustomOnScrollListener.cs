/*
 * Watches one ListView's scroll-state changes and invokes a callback once when the user starts
 * moving down the list, judged by its first visible position rising. OnScroll is left empty, so
 * all tracking happens on state changes.
 */
using System;
using Android.Widget;
using Android.Runtime;
using Java.Lang;

namespace MyLibrary.Listeners
{
    public class CustomOnScrollListener : Java.Lang.Object, AbsListView.IOnScrollListener
    {

        public ListView ObservableListView { get; set; }
        public Action ScrollDownStartedCallback { get; set; }
        
        private int _lastFirstVisibleItem;
        private bool _scrolledDown;


        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {

        }


        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {

            // A new touch scroll re-arms the callback, so each drag that moves further down can
            // fire it again.
            if (scrollState == ScrollState.TouchScroll)
            {
                _scrolledDown = false;
            }

            if (ObservableListView == null)
                return;

            if (view.Id == ObservableListView.Id)
            {
                var currentFirstVisibleItem = ObservableListView.FirstVisiblePosition;
                // Example: last recorded position 3 and now 5 fires once; staying at 5 or rising
                // further does not fire again until re-armed.
                if (currentFirstVisibleItem > _lastFirstVisibleItem)
                {
                    if (!_scrolledDown)
                    {
                        ScrollDownStartedCallback?.Invoke();
                    }

                    _scrolledDown = true;
                }
                else if (currentFirstVisibleItem < _lastFirstVisibleItem)
                {
                    _scrolledDown = false;
                }

                _lastFirstVisibleItem = currentFirstVisibleItem;
            }
        }
    }

}
