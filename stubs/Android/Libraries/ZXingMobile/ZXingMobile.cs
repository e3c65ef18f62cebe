// Stands in for ZXing.Net.Mobile: BarcodeWriter encodes with the ZXing.Net package into a bitmap; the scanner's
// Initialize has nothing to set up (scanning is MWBarcodeScanner's).
using ZXing;
using ZXing.Common;

namespace ZXing.Mobile
{
    public class BarcodeWriter
    {
        public BarcodeFormat Format { get; set; }

        public EncodingOptions Options { get; set; } = new EncodingOptions();

        /// <summary>The barcode of the contents, as a bitmap of the encoded size.</summary>
        public Android.Graphics.Bitmap Write(string contents)
        {
            var matrix = new MultiFormatWriter().encode(contents, Format, Options.Width, Options.Height, Options.Hints);
            return new Android.Graphics.Bitmap(matrix.Width, matrix.Height, $"barcode {Format} \"{contents}\" {matrix.Width}x{matrix.Height}");
        }
    }

    public class MobileBarcodeScanner
    {
        public static void Initialize(Android.App.Application app) { }
    }
}
