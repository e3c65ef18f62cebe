/*
 * Sets a text view's text with one style span from startIndex inclusive to endIndex exclusive, so
 * 0 to 3 on "Due today" styles "Due". Exclusive-exclusive means text inserted at either edge stays
 * unstyled.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Java.Lang;

namespace MyLibrary.Helpers
{
	public static class TextViewHelper
	{
		public static void SetTextWithStyle(TextView textView, string text, TypefaceStyle style, int startIndex, int endIndex)
		{
			var spannable = SpannableString.ValueOf(text);

			var spanType = new StyleSpan(style);

			spannable.SetSpan(spanType, startIndex, endIndex, SpanTypes.ExclusiveExclusive);

			textView.SetText(spannable, TextView.BufferType.Spannable);
		}
	}
}
