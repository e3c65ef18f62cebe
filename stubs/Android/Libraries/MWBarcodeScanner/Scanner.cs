// Stands in for the MWBarcodeScanner SDK binding: the camera scanner. The device's "scan FILE" shows it an image, which it
// decodes with the ZXing.Net package and reports through barcodeDetected. Its registration refuses every key.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.App;
using Android.Content;
using AndroidStandIn;
using ZXing;

namespace MWBarcodeScanner
{
    public interface IScanSuccessCallback
    {
        void barcodeDetected(MWResult result);
    }

    public class MWResult
    {
        public int type;
        public string text;
        public byte[] bytes;
        public int bytesLength;
    }

    public class Scanner
    {
        public bool useFlash;
        public bool useZoom;
        public bool useAutoRect;
        public bool enableBeepSound;

        public Scanner(Activity activity)
        {
            Activity = activity;
        }

        internal Activity Activity { get; private set; }

        public void flashOnByDefault(bool on) { }

        /// <summary>Starts the camera view on the activity; the activity is told of each barcode it sees.</summary>
        public void ScanInView(Activity activity, RectangleF rect)
        {
            Activity = activity;
            Device.Current.Scanner = this;
        }

        public void closeScanner()
        {
            if (Device.Current.Scanner == this)
                Device.Current.Scanner = null;
        }

        public void toggleFlash() => CameraManager.get().setTorch(!CameraManager.get().Torch);

        /// <summary>The image is in front of the camera: the first barcode of an active code type (and long enough) is reported.</summary>
        internal bool See(byte[] luminance, int width, int height)
        {
            var formats = BarcodeConfig.ActiveFormats();
            var reader = new BarcodeReaderGeneric { AutoRotate = true };
            reader.Options.TryHarder = true;
            reader.Options.PossibleFormats = formats.Keys.ToList();
            var decoded = reader.Decode(new RGBLuminanceSource(luminance, width, height, RGBLuminanceSource.BitmapFormat.Gray8));
            if (decoded == null || decoded.Text.Length < BarcodeConfig.MinLength(formats[decoded.BarcodeFormat]))
                return false;
            var bytes = decoded.RawBytes ?? System.Text.Encoding.ASCII.GetBytes(decoded.Text);
            var result = new MWResult { type = BarcodeConfig.ResultType(decoded.BarcodeFormat), text = decoded.Text, bytes = bytes, bytesLength = bytes.Length };
            (Activity as IScanSuccessCallback)?.barcodeDetected(result);
            return true;
        }
    }

    public static class BarcodeConfig
    {
        public const int MWB_CODE_MASK_25 = 0x1;
        public const int MWB_CODE_MASK_39 = 0x2;
        public const int MWB_CODE_MASK_93 = 0x4;
        public const int MWB_CODE_MASK_128 = 0x8;
        public const int MWB_CODE_MASK_AZTEC = 0x10;
        public const int MWB_CODE_MASK_DM = 0x20;
        public const int MWB_CODE_MASK_EANUPC = 0x40;
        public const int MWB_CODE_MASK_PDF = 0x80;
        public const int MWB_CODE_MASK_QR = 0x100;
        public const int MWB_CODE_MASK_CODABAR = 0x200;
        public const int MWB_CODE_MASK_RSS = 0x400;
        public const int MWB_CODE_MASK_MAXICODE = 0x800;
        public const int MWB_CODE_MASK_POSTAL = 0x1000;
        public const int MWB_CODE_MASK_TELEPEN = 0x2000;
        public const int MWB_CODE_MASK_DOTCODE = 0x4000;
        public const int MWB_CODE_MASK_MSI = 0x8000;
        public const int MWB_CODE_MASK_11 = 0x10000;
        public const int MWB_SCANDIRECTION_VERTICAL = 0x2;

        /// <summary>Registration answers: no key is valid here.</summary>
        private const int RegistrationRefused = -1;

        private static int activeCodes;
        private static readonly Dictionary<int, int> minLengths = new Dictionary<int, int>();

        /// <summary>The code types a mask stands for, as ZXing.Net knows them (postal, Telepen, DotCode and Code 11 it cannot read).</summary>
        private static readonly Dictionary<int, BarcodeFormat[]> formatsOfMask = new Dictionary<int, BarcodeFormat[]>
        {
            [MWB_CODE_MASK_25] = new[] { BarcodeFormat.ITF },
            [MWB_CODE_MASK_39] = new[] { BarcodeFormat.CODE_39 },
            [MWB_CODE_MASK_93] = new[] { BarcodeFormat.CODE_93 },
            [MWB_CODE_MASK_128] = new[] { BarcodeFormat.CODE_128 },
            [MWB_CODE_MASK_AZTEC] = new[] { BarcodeFormat.AZTEC },
            [MWB_CODE_MASK_DM] = new[] { BarcodeFormat.DATA_MATRIX },
            [MWB_CODE_MASK_EANUPC] = new[] { BarcodeFormat.EAN_13, BarcodeFormat.EAN_8, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E },
            [MWB_CODE_MASK_PDF] = new[] { BarcodeFormat.PDF_417 },
            [MWB_CODE_MASK_QR] = new[] { BarcodeFormat.QR_CODE },
            [MWB_CODE_MASK_CODABAR] = new[] { BarcodeFormat.CODABAR },
            [MWB_CODE_MASK_RSS] = new[] { BarcodeFormat.RSS_14, BarcodeFormat.RSS_EXPANDED },
            [MWB_CODE_MASK_MAXICODE] = new[] { BarcodeFormat.MAXICODE },
            [MWB_CODE_MASK_MSI] = new[] { BarcodeFormat.MSI }
        };

        /// <summary>Refuses the key (no key is made for the SDK's licence check) and says so.</summary>
        public static int MWB_registerSDK(string key, Context context)
        {
            Console.Error.WriteLine("scanner: registration refused (no valid key)");
            return RegistrationRefused;
        }

        public static int MWB_setLevel(int level) => 0;

        public static int MWB_setActiveCodes(int codeMask)
        {
            activeCodes = codeMask;
            return 0;
        }

        public static int MWB_setDirection(int direction) => 0;

        public static int MWBsetScanningRect(int codeMask, RectangleF rect) => 0;

        public static int MWB_setMinLength(int codeMask, int minLength)
        {
            minLengths[codeMask] = minLength;
            return 0;
        }

        internal static Dictionary<BarcodeFormat, int> ActiveFormats() =>
            formatsOfMask.Where(pair => (activeCodes & pair.Key) != 0).SelectMany(pair => pair.Value.Select(format => (format, pair.Key))).ToDictionary(p => p.format, p => p.Key);

        internal static int MinLength(int codeMask) => minLengths.TryGetValue(codeMask, out var length) ? length : 0;

        /// <summary>
        /// The SDK's result type numbers of the code types ZXing.Net reads. The sign-in scanner takes 2, 11, 15, 16, 17 and
        /// 18 (Code 39, Code 128, interleaved 2 of 5, ..., Codabar) as card numbers; Telepen (37) ZXing.Net cannot read.
        /// </summary>
        private static readonly Dictionary<BarcodeFormat, int> resultTypes = new Dictionary<BarcodeFormat, int>
        {
            [BarcodeFormat.DATA_MATRIX] = 1, [BarcodeFormat.CODE_39] = 2, [BarcodeFormat.RSS_14] = 3, [BarcodeFormat.RSS_EXPANDED] = 6,
            [BarcodeFormat.EAN_13] = 7, [BarcodeFormat.EAN_8] = 8, [BarcodeFormat.UPC_A] = 9, [BarcodeFormat.UPC_E] = 10,
            [BarcodeFormat.CODE_128] = 11, [BarcodeFormat.PDF_417] = 12, [BarcodeFormat.QR_CODE] = 13, [BarcodeFormat.AZTEC] = 14,
            [BarcodeFormat.ITF] = 15, [BarcodeFormat.CODE_93] = 17, [BarcodeFormat.CODABAR] = 18, [BarcodeFormat.MSI] = 23,
            [BarcodeFormat.MAXICODE] = 29
        };

        internal static int ResultType(BarcodeFormat format) => resultTypes[format];
    }

    public class CameraManager
    {
        private static readonly CameraManager instance = new CameraManager();

        public static CameraManager get() => instance;

        internal bool Torch { get; private set; }

        public void setTorch(bool on) => Torch = on;
    }

    public static class ScannerActivity
    {
        public static void setParserMask(int mask) { }
    }
}
