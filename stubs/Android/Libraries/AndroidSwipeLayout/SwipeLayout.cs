// Stands in for AndroidSwipeLayout (the C# binding of the swipe layout library): a row layout whose hidden actions the
// device shows with the row, and the adapter that builds such rows.
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidSwipeLayout
{
    public class SwipeLayout : FrameLayout
    {
        public SwipeLayout(Context context) : base(context) { }

        public void Close() { }
    }
}

namespace AndroidSwipeLayout.Adapters
{
    /// <summary>Rows made once by GenerateView and filled by FillValues each time they are shown.</summary>
    public abstract class BaseSwipeAdapter : BaseAdapter
    {
        public abstract int GetSwipeLayoutResourceId(int position);

        public abstract View GenerateView(int position, ViewGroup parent);

        public abstract void FillValues(int position, View convertView);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? GenerateView(position, parent);
            FillValues(position, view);
            return view;
        }

        public void CloseAllItems() { }
    }
}
