// Stands in for Android.Views (views, view groups, the layout inflater, windows, input), Android.Views.InputMethods,
// Android.Views.Animations and Android.Animation as the app uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidStandIn;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class View : Java.Lang.Object, Android.OS.IBinder
    {
        private IOnClickListener clickListener;
        private EventHandler click;
        private bool focused;

        public View(Context context) { Context = context; }

        public Context Context { get; }

        public int Id { get; set; } = -1;

        public ViewStates Visibility { get; set; } = ViewStates.Visible;

        public bool Enabled { get; set; } = true;

        public float Alpha { get; set; } = 1;

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public Java.Lang.Object Tag { get; set; }

        /// <summary>
        /// The width comes from the layout params when they hold a positive size, else it is 0. On
        /// Android it is the size from the last layout pass, so MatchParent and WrapContent views
        /// get a real width there.
        /// </summary>
        public int Width => LayoutParameters?.Width > 0 ? LayoutParameters.Width : 0;

        public int Height => LayoutParameters?.Height > 0 ? LayoutParameters.Height : 0;

        /// <summary>
        /// Always 0, unlike Android, where it is the view's position within its parent.
        /// </summary>
        public int Top => 0;

        public float Rotation { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public Android.OS.IBinder WindowToken => this;

        internal ViewGroup Parent { get; set; }

        internal int? BackgroundColor { get; set; }

        /// <summary>Attaching a handler makes the view clickable, as on Android.</summary>
        public event EventHandler Click
        {
            add
            {
                click += value;
                Clickable = true;
            }
            remove => click -= value;
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>
        /// The top padding is dropped, unlike Android, which keeps all four sides.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetX(float x) { }

        public void SetBackgroundColor(Color color) => BackgroundColor = color.ToArgb();

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        /// <summary>
        /// The listener is dropped and never gets touches, unlike Android.
        /// </summary>
        public void SetOnTouchListener(IOnTouchListener listener) { }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => Id == id ? this : FindInChildren(id);

        internal virtual View FindInChildren(int id) => null;

        internal virtual View FindFocus() => focused ? this : null;

        /// <summary>
        /// Returns true even for a view that is not focusable, disabled or hidden; Android returns
        /// false there and leaves focus where it was.
        /// </summary>
        public bool RequestFocus()
        {
            foreach (var other in Device.Current.AllViews().Where(v => v != this && v.focused))
                other.ClearFocus();
            if (!focused)
            {
                focused = true;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public void ClearFocus()
        {
            if (!focused)
                return;
            focused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public void ForceLayout() { }

        public void RefreshDrawableState() { }

        /// <summary>A tap: the click listener and Click handlers run (nothing happens on a disabled view).</summary>
        internal virtual void PerformClick()
        {
            if (!Enabled)
                return;
            clickListener?.OnClick(this);
            click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Whether it takes taps (else a tap goes to its parent).</summary>
        internal virtual bool HandlesClick => Clickable;

        /// <summary>The view's text as a person reads it (for "tap text").</summary>
        internal virtual string ShownText => null;

        /// <summary>What the screen prints after the view's id and class.</summary>
        internal virtual string Describe() => Enabled ? string.Empty : " disabled";

        /// <summary>The children drawn on screen now.</summary>
        internal virtual IEnumerable<View> ShownChildren => Enumerable.Empty<View>();

        /// <summary>Builds the rows of lists whose data changed (a layout pass).</summary>
        internal virtual void Layout()
        {
            foreach (var child in ShownChildren)
                child.Layout();
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        /// <summary>
        /// A child that already has a parent is moved here, whereas Android throws
        /// IllegalStateException until the child is removed from its old parent.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent?.Children.Remove(child);
            child.Parent = this;
            Children.Add(child);
        }

        internal void RemoveAllViews()
        {
            foreach (var child in Children)
                child.Parent = null;
            Children.Clear();
        }

        internal override View FindInChildren(int id)
        {
            foreach (var child in Children)
                if (child.FindViewById(id) is View found)
                    return found;
            return null;
        }

        internal override View FindFocus() => base.FindFocus() ?? Children.Select(c => c.FindFocus()).FirstOrDefault(v => v != null);

        internal override IEnumerable<View> ShownChildren => Children;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }

            public int RightMargin { get; set; }

            /// <summary>
            /// Top and bottom margins are dropped.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                RightMargin = right;
            }
        }
    }

    /// <summary>Builds views from the app's layout XML.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(context, resource, root, attachToRoot);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    /// <summary>A menu row the device hands to OnOptionsItemSelected (the toolbar's Up button).</summary>
    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int itemId) { ItemId = itemId; }

        public int ItemId { get; }
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Android.App.Activity activity) { }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public void SetBackgroundDrawable(Drawable drawable) { }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public float ScreenBrightness { get; set; } = -1;

        /// <summary>
        /// Only the screen brightness is copied and 0 is returned; Android copies every field and
        /// returns a mask of what changed.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams other)
        {
            ScreenBrightness = other.ScreenBrightness;
            return 0;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerStandIn : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) => outMetrics.CopyFrom(Device.Current.Resources.DisplayMetrics);
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2
    }

    public class MotionEvent : Java.Lang.Object
    {
        private MotionEvent() { }

        public MotionEventActions Action { get; private set; }

        /// <summary>
        /// Always 0, unlike Android, where it is the touch position.
        /// </summary>
        public float GetX() => 0;
    }

    public class KeyEvent : Java.Lang.Object
    {
        private KeyEvent() { }
    }

    public enum Keycode
    {
        Back = 4
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6
    }

    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    /// <summary>The soft keyboard: the device has none to show, so hiding it always succeeds.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.Views.Animations
{
    public class AccelerateDecelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator
    {
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator
    {
    }

    /// <summary>Animates a view's float property; the device shows the end state at once.</summary>
    public class ObjectAnimator : Java.Lang.Object
    {
        private readonly Java.Lang.Object target;
        private readonly string property;
        private readonly float[] values;

        private ObjectAnimator(Java.Lang.Object target, string property, float[] values)
        {
            this.target = target;
            this.property = property;
            this.values = values;
        }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator(target, propertyName, values);

        public ObjectAnimator SetDuration(long duration) => this;

        public void SetInterpolator(ITimeInterpolator value) { }

        public long StartDelay { get; set; }

        /// <summary>
        /// Only rotation and alpha are set, and any other property name does nothing; Android
        /// animates any property with a matching setter. Duration, start delay and interpolator are
        /// ignored.
        /// </summary>
        public void Start()
        {
            if (target is Android.Views.View view && values.Length > 0)
            {
                var end = values[values.Length - 1];
                if (property == "rotation")
                    view.Rotation = end;
                else if (property == "alpha")
                    view.Alpha = end;
            }
        }
    }
}
