// Stands in for Android.Widget: text, buttons, images, layouts, lists and their adapters, as the app uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using ICharSequence = Java.Lang.ICharSequence;
using AndroidStandIn;

namespace Android.Widget
{
    public class TextView : View
    {
        private ICharSequence text = new Java.Lang.String(string.Empty);

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text.ToString();
            set => TextFormatted = new Java.Lang.String(value);
        }

        /// <summary>Setting the text tells the text watchers and TextChanged handlers, as on Android.</summary>
        public ICharSequence TextFormatted
        {
            get => text;
            set
            {
                var before = text.ToString();
                var after = value?.ToString() ?? string.Empty;
                foreach (var watcher in watchers.ToArray())
                    watcher.BeforeTextChanged(text, 0, before.Length, after.Length);
                text = value ?? new Java.Lang.String(string.Empty);
                foreach (var watcher in watchers.ToArray())
                    watcher.OnTextChanged(text, 0, before.Length, after.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before.Length, after.Length));
                // Watchers get a fresh copy of the text, so what they change there never reaches
                // the field, unlike an Android EditText, whose watchers are handed its own
                // editable text.
                foreach (var watcher in watchers.ToArray())
                    watcher.AfterTextChanged(new SpannableStringBuilder(text));
            }
        }

        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public string Hint { get; set; }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public IMovementMethod MovementMethod { get; set; }

        public ITransformationMethod TransformationMethod { get; set; }

        internal ImeAction ImeOptions { get; set; } = ImeAction.Done;

        internal int? TextColor { get; private set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(string value) => Text = value;

        public void SetText(int resId) => Text = Context.GetString(resId);

        public void SetText(string value, BufferType type) => Text = value;

        public void SetText(ICharSequence value, BufferType type) => TextFormatted = value;

        public void SetTextColor(Color color) => TextColor = color.ToArgb();

        /// <summary>
        /// The size is dropped, unlike Android.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }

        /// <summary>
        /// Ignored: the text is never cut to a line count, unlike Android.
        /// </summary>
        public void SetMaxLines(int maxLines) { }

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);

        /// <summary>The keyboard's action key was pressed in this field.</summary>
        internal void PerformEditorAction(ImeAction action) => EditorAction?.Invoke(this, new EditorActionEventArgs(action, null, false));

        private bool Masked => TransformationMethod is PasswordTransformationMethod ||
            (TransformationMethod == null && ((InputType & InputTypes.TextVariationPassword) == InputTypes.TextVariationPassword ||
                InputType == (InputTypes.ClassNumber | InputTypes.NumberVariationPassword)));

        internal override string ShownText => Masked ? new string('•', Text.Length) : Text;

        internal override string Describe() =>
            $" \"{ShownText.Replace("\n", "\\n")}\"" + (string.IsNullOrEmpty(Hint) || Text.Length > 0 ? "" : $" hint \"{Hint}\"") + base.Describe();

        /// <summary>Links in the text (click spans), if the text lets them be tapped.</summary>
        internal IEnumerable<(string Text, Android.Text.Style.ClickableSpan Span)> Links =>
            MovementMethod != null && text is ISpanned spanned
                ? spanned.SpanList.Where(s => s.Span is Android.Text.Style.ClickableSpan).Select(s => (Text.Substring(s.Start, s.End - s.Start), (Android.Text.Style.ClickableSpan)s.Span))
                : Enumerable.Empty<(string, Android.Text.Style.ClickableSpan)>();

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId, KeyEvent e, bool handled)
            {
                ActionId = actionId;
                Event = e;
                Handled = handled;
            }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }

            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Clickable = true; }

        /// <summary>A tap puts the cursor in the field.</summary>
        internal override void PerformClick()
        {
            RequestFocus();
            base.PerformClick();
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        /// <summary>
        /// No range check: Android throws when start or stop lies outside the text.
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            SelectionStart = start;
            SelectionEnd = stop;
        }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }

        public int Threshold { get; set; } = 2;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }

        internal override string Describe() => $" [{ShownText}]" + (Enabled ? "" : " disabled");
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Drawable Drawable { get; internal set; }

        public void SetImageResource(int resId) => Drawable = Drawable.FromResource(Device.Current.Table.NameOf(resId));

        public void SetImageBitmap(Bitmap bitmap) => Drawable = new Drawable(bitmap.Source, bitmap.Width, bitmap.Height);

        internal override string Describe() =>
            (Drawable == null ? "" : " image " + Drawable.Source + (Drawable.IntrinsicWidth > 0 && !Drawable.Source.StartsWith("barcode") ? $" {Drawable.IntrinsicWidth}x{Drawable.IntrinsicHeight}" : "")) + base.Describe();
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public bool Indeterminate { get; set; } = true;
    }

    /// <summary>A date field; "type" sets its date.</summary>
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }

        /// <summary>
        /// Left at 0, the first day that can be picked is 1 January 1970 in local time, so earlier
        /// dates are raised to it; Android's default lower bound is 1 January 1900.
        /// </summary>
        private long minDate;
        private DateTime dateTime = DateTime.Today;

        /// <summary>The first day that can be picked (milliseconds since 1970); an earlier date moves up to it.</summary>
        public long MinDate
        {
            get => minDate;
            set
            {
                minDate = value;
                DateTime = dateTime;
            }
        }

        public DateTime DateTime
        {
            get => dateTime;
            internal set
            {
                var first = DateTimeOffset.FromUnixTimeMilliseconds(minDate).LocalDateTime.Date;
                dateTime = value < first ? first : value;
            }
        }

        internal override string Describe() => $" {DateTime:yyyy-MM-dd}" + base.Describe();
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2
    }

    /// <summary>A list view: the device builds its rows through the adapter and prints them.</summary>
    public abstract class AdapterView : ViewGroup
    {
        private IListAdapter adapter;
        private View emptyView;
        internal readonly List<(int Type, View View)> Rows = new List<(int, View)>();
        internal bool Dirty = true;

        protected AdapterView(Context context) : base(context) { }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                (adapter as BaseAdapter)?.Observers.Remove(this);
                adapter = value;
                (adapter as BaseAdapter)?.Observers.Add(this);
                Rows.Clear();
                DataChanged();
            }
        }

        public View EmptyView
        {
            get => emptyView;
            set { emptyView = value; DataChanged(); }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal virtual int RowCount => adapter?.Count ?? 0;

        internal void DataChanged()
        {
            Dirty = true;
            if (emptyView != null)
            {
                var empty = RowCount == 0;
                emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
                Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Every row is built, not only the ones that fit on screen as on Android. A row view is
        /// reused only for the same position with the same view type, while Android recycles views
        /// across positions.
        /// </summary>
        internal override void Layout()
        {
            if (Dirty)
            {
                Dirty = false;
                var count = RowCount;
                for (var i = 0; i < count; i++)
                {
                    var type = RowType(i);
                    var convert = i < Rows.Count && Rows[i].Type == type ? Rows[i].View : null;
                    var row = BuildRow(i, convert);
                    if (row != null)
                        row.Parent = this;
                    if (i < Rows.Count)
                        Rows[i] = (type, row);
                    else
                        Rows.Add((type, row));
                }
                if (Rows.Count > count)
                    Rows.RemoveRange(count, Rows.Count - count);
            }
            foreach (var row in Rows)
                row.View?.Layout();
        }

        internal virtual int RowType(int position) => adapter.GetItemViewType(position);

        internal virtual View BuildRow(int position, View convertView) => adapter.GetView(position, convertView, this);

        internal override View FindInChildren(int id) => Rows.Select(r => r.View?.FindViewById(id)).FirstOrDefault(v => v != null);

        internal override IEnumerable<View> ShownChildren => Rows.Select(r => r.View).Where(v => v != null);

        internal override string Describe() => $" ({RowCount} rows)" + base.Describe();

        /// <summary>Row N was tapped.</summary>
        internal virtual void ClickRow(int position)
        {
            var view = position < Rows.Count ? Rows[position].View : null;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, adapter?.GetItemId(position) ?? position));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        private IOnScrollListener scrollListener;

        protected AbsListView(Context context) : base(context) { }

        public ChoiceMode ChoiceMode { get; set; }

        /// <summary>
        /// Every row counts as visible: first is 0 and last is RowCount - 1 (-1 for an empty list).
        /// On Android both depend on the screen and the scroll position.
        /// </summary>
        public int FirstVisiblePosition => 0;

        public int LastVisiblePosition => RowCount - 1;

        public event EventHandler<ScrollEventArgs> Scroll;

        public void SetOnScrollListener(IOnScrollListener listener) => scrollListener = listener;

        /// <summary>After its rows are laid out the list tells its scroll listeners, as Android does.</summary>
        internal override void Layout()
        {
            // Listeners hear only of layout passes that rebuilt rows, and all rows are reported
            // visible, so 5 rows give OnScroll(0, 5, 5). Nothing scrolls, so OnScrollStateChanged
            // is never called, unlike Android.
            var changed = Dirty;
            base.Layout();
            if (!changed)
                return;
            scrollListener?.OnScroll(this, FirstVisiblePosition, RowCount, RowCount);
            Scroll?.Invoke(this, new ScrollEventArgs(this, FirstVisiblePosition, RowCount, RowCount));
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
            {
                View = view;
                FirstVisibleItem = firstVisibleItem;
                VisibleItemCount = visibleItemCount;
                TotalItemCount = totalItemCount;
            }

            public AbsListView View { get; }

            public int FirstVisibleItem { get; }

            public int VisibleItemCount { get; }

            public int TotalItemCount { get; }
        }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);

            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        /// <summary>
        /// Ignored: the list has no scroll position.
        /// </summary>
        public void SetSelectionFromTop(int position, int y) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
    }

    /// <summary>Groups and, under each expanded group, its children; a tap on a group row expands or collapses it.</summary>
    public class ExpandableListView : ListView
    {
        private IExpandableListAdapter expandable;
        private readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }

        public event EventHandler<GroupExpandEventArgs> GroupExpand;

        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            (expandable as BaseExpandableListAdapter)?.Observers.Remove(this);
            expandable = adapter;
            (adapter as BaseExpandableListAdapter)?.Observers.Add(this);
            expanded.Clear();
            Rows.Clear();
            DataChanged();
        }

        /// <summary>
        /// Ignored, as is SetIndicatorBoundsRelative.
        /// </summary>
        public void SetIndicatorBounds(int left, int right) { }

        public void SetIndicatorBoundsRelative(int start, int end) { }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition))
                return false;
            DataChanged();
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
            return true;
        }

        private bool ExpandGroup(int groupPosition)
        {
            if (!expanded.Add(groupPosition))
                return false;
            DataChanged();
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
            return true;
        }

        private List<(int Group, int Child)> Flat()
        {
            var rows = new List<(int, int)>();
            for (var g = 0; g < (expandable?.GroupCount ?? 0); g++)
            {
                rows.Add((g, -1));
                if (expanded.Contains(g))
                    for (var c = 0; c < expandable.GetChildrenCount(g); c++)
                        rows.Add((g, c));
            }
            return rows;
        }

        internal override int RowCount => expandable != null ? Flat().Count : base.RowCount;

        internal override int RowType(int position) => expandable != null ? (Flat()[position].Child < 0 ? -1 : -2) : base.RowType(position);

        internal override View BuildRow(int position, View convertView)
        {
            if (expandable == null)
                return base.BuildRow(position, convertView);
            var rows = Flat();
            var (group, child) = rows[position];
            if (child < 0)
                return expandable.GetGroupView(group, expanded.Contains(group), convertView, this);
            var last = position + 1 >= rows.Count || rows[position + 1].Group != group;
            return expandable.GetChildView(group, child, last, convertView, this);
        }

        /// <summary>
        /// A tap on a group row toggles it, and a tap on a child row does nothing. Android first
        /// offers group taps to a GroupClick listener and raises ChildClick for child rows; no such
        /// event is raised here.
        /// </summary>
        internal override void ClickRow(int position)
        {
            if (expandable == null)
            {
                base.ClickRow(position);
                return;
            }
            var (group, child) = Flat()[position];
            if (child < 0 && !CollapseGroup(group))
                ExpandGroup(group);
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }

            public int GroupPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }

            public int GroupPosition { get; }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        int GetItemViewType(int position);

        int ViewTypeCount { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal readonly List<AdapterView> Observers = new List<AdapterView>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual int GetItemViewType(int position) => 0;

        public virtual int ViewTypeCount => 1;

        public void NotifyDataSetChanged()
        {
            foreach (var view in Observers.ToArray())
                view.DataChanged();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? new Java.Lang.Boxed(this[position]);
    }

    /// <summary>Rows of one TextView (the platform's simple list item) showing each string.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context context;
        private readonly string[] items;

        /// <summary>
        /// The resource id is ignored and each row is a plain TextView; Android inflates the given
        /// layout and sets the text in its TextView.
        /// </summary>
        public ArrayAdapter(Context context, int textViewResourceId, string[] objects)
        {
            this.context = context;
            items = objects;
        }

        public override int Count => items.Length;

        public override Java.Lang.Object GetItem(int position) => items[position];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView as TextView ?? new TextView(context);
            view.Text = items[position];
            return view;
        }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal readonly List<ExpandableListView> Observers = new List<ExpandableListView>();

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void NotifyDataSetChanged()
        {
            foreach (var view in Observers.ToArray())
                view.DataChanged();
        }
    }
}
