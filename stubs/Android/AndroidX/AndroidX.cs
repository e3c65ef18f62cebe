// Stands in for the AndroidX libraries the app uses: AppCompat (activity, action bar, toolbar), Core (compat helpers,
// permissions), DrawerLayout, RecyclerView, SwipeRefreshLayout and CardView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using AndroidStandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
        /// <summary>
        /// SupportActionBar is never null in this stub, unlike AppCompat, where it is null when the
        /// theme has no action bar and no toolbar has been set.
        /// </summary>
        public ActionBar SupportActionBar { get; } = new ActionBar();

        /// <summary>The toolbar becomes the action bar: it shows the screen's title and Up button.</summary>
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => SupportActionBar.Toolbar = toolbar;
    }

    public class ActionBar : Java.Lang.Object
    {
        internal AndroidX.AppCompat.Widget.Toolbar Toolbar { get; set; }

        internal bool HomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;

        /// <summary>
        /// The argument is ignored in this stub, whereas in AppCompat it turns the home button's
        /// clickability on or off.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        /// <summary>Shows the device's permission dialog; the answer reaches the activity's OnRequestPermissionsResult.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Device.Current.RequestPermissions(activity, permissions, requestCode);

        /// <summary>True once the user has refused the permission.</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) =>
            Device.Current.Permissions.TryGetValue(permission, out var granted) && granted == Permission.Denied;

        public interface IOnRequestPermissionsResultCallback
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults);
        }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id) => Device.Current.Table.GetColor(id);

        public static Permission CheckSelfPermission(Context context, string permission) =>
            Device.Current.Permissions.TryGetValue(permission, out var granted) ? granted : Permission.Denied;
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int End = 0x00800005;
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    // Imported by the app, no member used.
    internal static class Namespace { }
}

namespace AndroidX.Fragment.App
{
    // Imported by the app, no member used.
    internal static class Namespace { }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>The first child is the screen; the other children are drawers, shown only while open.</summary>
    public class DrawerLayout : Android.Views.ViewGroup
    {
        public const int LockModeLockedClosed = 1;

        private bool open;

        public DrawerLayout(Context context) : base(context) { }

        /// <summary>
        /// The gravity is ignored in this stub, and every drawer opens, whereas DrawerLayout opens
        /// only the drawer whose gravity matches.
        /// </summary>
        public void OpenDrawer(int gravity) => open = true;

        public void CloseDrawers() => open = false;

        public void SetDrawerLockMode(int lockMode)
        {
            if (lockMode == LockModeLockedClosed)
                open = false;
        }

        internal override IEnumerable<Android.Views.View> ShownChildren => open ? Children : Children.Take(1);

        internal override string Describe() => (open ? " drawer open" : "") + base.Describe();
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>A tap on it stands for the pull that refreshes.</summary>
    public class SwipeRefreshLayout : Android.Views.ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        internal override bool HandlesClick => true;

        internal override void PerformClick()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        internal override string Describe() => (Refreshing ? " refreshing" : "") + base.Describe();
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }

        public void SetCardBackgroundColor(int color) => SetBackgroundColor(new Android.Graphics.Color(color));

        public Android.Content.Res.ColorStateList CardBackgroundColor => new Android.Content.Res.ColorStateList(BackgroundColor);

        public void SetCardBackgroundColor(Android.Content.Res.ColorStateList color) => BackgroundColor = color.Color;
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>A list built through its adapter's view holders; the device prints every row.</summary>
    public class RecyclerView : Android.Views.ViewGroup
    {
        private Adapter adapter;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.Observers.Remove(this);
            this.adapter = adapter;
            adapter?.Observers.Add(this);
            Holders.Clear();
            Dirty = true;
        }

        /// <summary>
        /// The layout manager is ignored in this stub, whereas a real RecyclerView shows no rows
        /// until one is set.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) { }

        /// <summary>
        /// Decorations are discarded in this stub, so their offsets never apply.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) { }

        public int GetChildAdapterPosition(Android.Views.View child) => Holders.FindIndex(h => h.ItemView == child);

        internal bool Dirty { get; set; }

        internal int RowCount => adapter?.ItemCount ?? 0;

        /// <summary>
        /// Every item is created and bound on each dirty pass in this stub, whereas RecyclerView
        /// binds only the rows in view and recycles holders that scroll off.
        /// </summary>
        internal override void Layout()
        {
            if (Dirty && adapter != null)
            {
                Dirty = false;
                var count = adapter.ItemCount;
                for (var i = 0; i < count; i++)
                {
                    var type = adapter.GetItemViewType(i);
                    var holder = i < Holders.Count && Holders[i].ViewType == type ? Holders[i] : adapter.OnCreateViewHolder(this, type);
                    holder.ViewType = type;
                    holder.AdapterPosition = i;
                    holder.ItemView.Parent = this;
                    adapter.OnBindViewHolder(holder, i);
                    if (i < Holders.Count)
                        Holders[i] = holder;
                    else
                        Holders.Add(holder);
                }
                if (Holders.Count > count)
                    Holders.RemoveRange(count, Holders.Count - count);
            }
            foreach (var holder in Holders)
                holder.ItemView.Layout();
        }

        internal override Android.Views.View FindInChildren(int id) => Holders.Select(h => h.ItemView.FindViewById(id)).FirstOrDefault(v => v != null);

        internal override IEnumerable<Android.Views.View> ShownChildren => Holders.Select(h => h.ItemView);

        internal override string Describe() => $" ({RowCount} rows)" + base.Describe();

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public virtual long GetItemId(int position) => -1;

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged()
            {
                foreach (var view in Observers)
                    view.Dirty = true;
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }

            public Android.Views.View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;

            internal int ViewType { get; set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        /// <summary>The device lays out no pixels, so it never asks a decoration for offsets.</summary>
        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, Android.Views.View view, RecyclerView parent, State state) { }
        }

        public class State : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// The span count is ignored in this stub, so rows are not arranged in columns as
        /// GridLayoutManager arranges them.
        /// </summary>
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }
}
