// Stands in for the Google Material components the app uses: NavigationView, TabLayout and Snackbar (shown on the device's
// screen until its time is up). Inside these namespaces the platform is written global::Android.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;

namespace Google.Android.Material.Navigation
{
    public class NavigationView : global::Android.Widget.FrameLayout
    {
        public NavigationView(global::Android.Content.Context context) : base(context) { }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>A row of tabs; "tap" on a tab's text selects it.</summary>
    public class TabLayout : global::Android.Views.ViewGroup
    {
        private readonly List<Tab> tabs = new List<Tab>();
        private Tab selected;

        public TabLayout(global::Android.Content.Context context) : base(context) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            if (selected == null)
                Select(tab);
        }

        public void RemoveAllTabs()
        {
            tabs.Clear();
            selected = null;
        }

        internal IReadOnlyList<Tab> Tabs => tabs;

        internal void Select(Tab tab)
        {
            // Selecting the selected tab again does nothing here, where the real TabLayout calls
            // onTabReselected. The real one also calls onTabUnselected for the tab left, which has
            // no event here.
            if (tab == selected)
                return;
            selected = tab;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        internal override string Describe() =>
            " " + string.Join(" ", tabs.Select(t => t == selected ? $"<{t.Text}>" : $"[{t.Text}]")) + base.Describe();

        public class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent) { Parent = parent; }

            internal TabLayout Parent { get; }

            public string Text { get; private set; }

            public Java.Lang.Object Tag { get; private set; }

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetTag(Java.Lang.Object tag)
            {
                Tag = tag;
                return this;
            }
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }

            public Tab Tab { get; }
        }
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>A message at the bottom of the screen with an optional action; it goes when its time is up.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private readonly List<Callback> callbacks = new List<Callback>();
        private readonly global::Android.Widget.TextView text;
        private readonly global::Android.Widget.Button action;
        private int shownCount;

        private Snackbar(global::Android.Views.View anchor, Java.Lang.ICharSequence message, int duration)
        {
            // The real Make throws when the view has no suitable parent; here an anchor without an
            // activity context falls back to the top activity.
            Activity = (anchor?.Context as global::Android.App.Activity) ?? Device.Current.Top;
            var layout = new global::Android.Widget.LinearLayout(Activity);
            text = new global::Android.Widget.TextView(Activity) { Id = Device.Current.Table.IdOf("Id", "snackbar_text") };
            text.TextFormatted = message;
            action = new global::Android.Widget.Button(Activity) { Id = Device.Current.Table.IdOf("Id", "snackbar_action"), Visibility = global::Android.Views.ViewStates.Gone };
            layout.AddView(text);
            layout.AddView(action);
            View = layout;
            Duration = duration;
        }

        internal global::Android.App.Activity Activity { get; }

        public global::Android.Views.View View { get; }

        public int Duration { get; private set; }

        public bool IsShown { get; private set; }

        public static Snackbar Make(global::Android.Views.View view, Java.Lang.ICharSequence text, int duration) => new Snackbar(view, text, duration);

        internal string Text => text.Text.Trim();

        internal string ActionText => action.Visibility == global::Android.Views.ViewStates.Visible ? action.Text : null;

        public Snackbar SetAction(string text, Action<global::Android.Views.View> listener)
        {
            action.Text = text;
            action.Visibility = global::Android.Views.ViewStates.Visible;
            action.Click += (sender, e) =>
            {
                listener(action);
                Dismiss(1);
            };
            return this;
        }

        /// <summary>
        /// The real method colours the action text; this one ignores the colour.
        /// </summary>
        public Snackbar SetActionTextColor(global::Android.Graphics.Color color) => this;

        public Snackbar SetDuration(int duration)
        {
            Duration = duration;
            return this;
        }

        public Snackbar AddCallback(Callback callback)
        {
            callbacks.Add(callback);
            return this;
        }

        public Snackbar RemoveCallback(Callback callback)
        {
            callbacks.Remove(callback);
            return this;
        }

        /// <summary>Shows it in place of the one shown before; an indefinite one stays until dismissed.</summary>
        public void Show()
        {
            // Showing the snackbar already shown does nothing here, where the real one takes its
            // current duration and starts its timeout again.
            if (IsShown)
                return;
            Device.Current.Snackbar?.Dismiss(4);
            IsShown = true;
            Device.Current.Snackbar = this;
            var shown = ++shownCount;
            var millis = Duration switch { LengthShort => 1500, LengthLong => 2750, _ => Duration };
            // Its time runs from the first print of the screen that shows it, when a person would first see it.
            if (Duration != LengthIndefinite)
                Device.Current.AfterPrint.Add(() => Device.Current.Ui.Post(() => { if (IsShown && shown == shownCount) Dismiss(2); }, millis));
            // Callbacks hear of the showing at once here, not after a show animation as in the
            // real Snackbar.
            foreach (var callback in callbacks.ToArray())
                callback.OnShown(this);
        }

        public void Dismiss() => Dismiss(3);

        internal void Dismiss(int dismissEvent)
        {
            if (!IsShown)
                return;
            IsShown = false;
            if (Device.Current.Snackbar == this)
                Device.Current.Snackbar = null;
            foreach (var callback in callbacks.ToArray())
                callback.OnDismissed(this, dismissEvent);
        }

        public class Callback : Java.Lang.Object
        {
            public virtual void OnDismissed(Snackbar transientBottomBar, int e) { }

            public virtual void OnShown(Snackbar sb) { }
        }
    }
}
