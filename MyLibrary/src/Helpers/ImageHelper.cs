/*
 * Returns a new bitmap rotated by the given degrees; rotating a 200x100 source by 90 yields a
 * 100x200 bitmap.
 */
using Android.Graphics;

namespace MyLibrary.Helpers
{
	public static class ImageHelper
	{
		public static Bitmap RotateBitmap(Bitmap source, float angle)
		{
			var matrix = new Matrix();
			matrix.PostRotate(angle);
			return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
		}
	}
}
