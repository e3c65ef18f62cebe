/*
 * Offsets come from each child's adapter position alone; the decorator keeps no per-item state.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace MyLibrary.Helpers
{
    /// <summary>
    /// Even spacing between the cells of a grid of spanCount columns, also along its outer edges
    /// when includeEdge is set.
    /// </summary>
    public class GridSpacingItemDecorator : RecyclerView.ItemDecoration
    {
        private readonly int _spanCount;
        private readonly int _spacing;
        private readonly bool _includeEdge;

        public GridSpacingItemDecorator(int spanCount, int spacing, bool includeEdge)
        {
            _spanCount = spanCount;
            _spacing = spacing;
            _includeEdge = includeEdge;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var position = parent.GetChildAdapterPosition(view);
            var column = position % _spanCount;

            if (_includeEdge)
            {
                // Example with 3 columns and spacing 12: the columns get left/right offsets of
                // 12/4, 8/8 and 4/12, so each gap between cells adds up to 12, like the outer
                // edges.
                outRect.Left = _spacing - column * _spacing / _spanCount;
                outRect.Right = (column + 1) * _spacing / _spanCount;
                if (position < _spanCount)
                {
                    outRect.Top = _spacing;
                }
                outRect.Bottom = _spacing;
            }
            else
            {
                // Same example: 0/8, 4/4 and 8/0, so the outer edges get nothing and the inner
                // gaps still sum to 12.
                outRect.Left = column * _spacing / _spanCount;
                outRect.Right = _spacing - (column + 1) * _spacing / _spanCount;
                // Only rows after the first get a top offset, which is the gap between rows.
                if (position >= _spanCount)
                {
                    outRect.Top = _spacing;
                }
            }
        }
    }
}
