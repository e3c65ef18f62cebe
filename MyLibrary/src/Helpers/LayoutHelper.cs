/*
 * Converts dips to pixels by screen density, truncating: 10 dips at density 2.75 gives 27.
 */
using Android.Content;

namespace MyLibrary.Helpers
{
	public static class LayoutHelper
	{
		public static int DipsInPixels(int dips, Context context)
		{
			float scale = context.Resources.DisplayMetrics.Density;
			var pixels = (int)(dips * scale);
			return pixels;
		}
	}
}
