/*
 * Detects a leftward horizontal swipe on a view and invokes a callback once per gesture.
 * Touch-down records the start X and re-arms the swipe flag, and each move compares the start with
 * the current X.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace MyLibrary.Listeners
{
    public class CustomSwipeHandler : Java.Lang.Object, View.IOnTouchListener
    {
        private int _actionDownX;
        private int _actionUpX;
        private bool _isSwipe;
        private int _difference;

        public Action LeftSwipeCallBack { get; set; }

        private bool IsSwipe
        {
            get => _isSwipe;
            set
            {
                // Fires only on the false-to-true change, so many move events past the threshold
                // call back just once.
                if (value && !_isSwipe)
                {
                    LeftSwipeCallBack?.Invoke();
                }
                _isSwipe = value;
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _actionDownX = (int)e.GetX();
                    IsSwipe = false;
                    break;

                case MotionEventActions.Move:
                    _actionUpX = (int)e.GetX();
                    _difference = _actionDownX - _actionUpX;
                    // Start minus current above 100 px means the finger moved left: down at 400
                    // and a move at 250 give 150, which fires.
                    if (System.Math.Abs(_difference) > 100 && _difference > 0)
                    {
                        IsSwipe = true;
                    }
                    break;

                case MotionEventActions.Up:
                    _actionDownX = 0;
                    _actionUpX = 0;
                    _difference = 0;
                    break;
            }
            // Returning false leaves the event unconsumed for other handlers.
            return false;
        }
    }
}
