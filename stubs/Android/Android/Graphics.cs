// Stands in for Android.Graphics and Android.Graphics.Drawables: colours, bitmaps (as the barcode writer and image
// loader make them) and drawables, each knowing where its picture came from.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));

        public static int GetAlphaComponent(int color) => (color >> 24) & 0xFF;

        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;

        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;

        public static int GetBlueComponent(int color) => color & 0xFF;

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => $"#{argb:X8}";
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    /// <summary>A picture of a size; Source tells what it shows (the barcode written, the URL loaded).</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height, string source)
        {
            Width = width;
            Height = height;
            Source = source;
        }

        public int Width { get; }

        public int Height { get; }

        internal string Source { get; }

        internal float Rotation { get; private set; }

        /// <summary>A part of the bitmap, turned by the matrix's rotation.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var degrees = ((m?.Rotation ?? 0) % 360 + 360) % 360;
            var turned = degrees == 90 || degrees == 270;
            return new Bitmap(turned ? height : width, turned ? width : height, source.Source + (degrees != 0 ? $" rotated {degrees}" : ""))
            {
                Rotation = degrees
            };
        }
    }

    public class Rect : Java.Lang.Object
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }

    public class Matrix : Java.Lang.Object
    {
        internal float Rotation { get; private set; }

        public bool PostRotate(float degrees)
        {
            Rotation += degrees;
            return true;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string source, int width, int height)
        {
            Source = source;
            IntrinsicWidth = width;
            IntrinsicHeight = height;
        }

        /// <summary>A drawable of the app's resources (drawables are placeholders of no fixed size).</summary>
        internal static Drawable FromResource(string name) => new Drawable("@drawable/" + name, -1, -1);

        internal string Source { get; }

        public int IntrinsicWidth { get; }

        public int IntrinsicHeight { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base(color.ToString(), -1, -1) { }
    }
}
