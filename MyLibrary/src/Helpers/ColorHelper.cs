/*
 * Converts Android color values into Color structs, either from a packed ARGB int or from a color
 * resource id.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using System;

namespace MyLibrary.Helpers
{
	public static class ColorHelper
	{
		/// <summary>
		/// For example, 0x7F00FF00 splits into alpha 127, red 0, green 255 and blue 0, which are
		/// then rebuilt into a Color.
		/// </summary>
		public static Color GetColorFromInt(int integerColor)
		{
			return Color.Argb(
							Color.GetAlphaComponent(integerColor),
							Color.GetRedComponent(integerColor),
							Color.GetGreenComponent(integerColor),
							Color.GetBlueComponent(integerColor));
		}

		public static Color GetColor(Context context, int colorId)
		{
			if (context == null) throw new Exception("Context is null");

			int color = ContextCompat.GetColor(context, colorId);

			return new Color(color);
		}
	}
}
