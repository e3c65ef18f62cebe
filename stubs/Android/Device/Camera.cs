// Part of the device stand-in: the camera. "scan FILE" puts a PNG, PGM or PPM image in front of the running scanner.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace AndroidStandIn
{
    public sealed partial class Device
    {
        private string Scan(string file)
        {
            if (file.Length == 0)
                return "scan needs an image file";
            if (!File.Exists(file))
                return $"no file '{file}'";
            byte[] gray;
            int width, height;
            try
            {
                (gray, width, height) = Gray(File.ReadAllBytes(file));
            }
            catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is FormatException)
            {
                return $"'{file}' is no image the camera can take (PNG, PGM or PPM): {e.Message}";
            }
            // The camera opens a little after the screen (the app waits before starting it).
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(5);
            while (Ui.Send(() => Scanner?.Activity != Top || Scanner == null) && DateTime.UtcNow < deadline)
                Thread.Sleep(50);
            var seen = Ui.Send(() =>
            {
                if (Scanner == null || Scanner.Activity != Top)
                    return "no camera scanning on the screen";
                try
                {
                    return Scanner.See(gray, width, height) ? null : $"no barcode read in '{file}'";
                }
                catch (Exception e)
                {
                    Crash(e);
                    return null;
                }
            });
            return seen;
        }

        /// <summary>The image's grey levels, one byte a pixel.</summary>
        private static (byte[] Gray, int Width, int Height) Gray(byte[] data)
        {
            // Only the binary P5 and P6 forms are read here; the Netpbm plain-text forms P2 and P3
            // are not.
            if (data.Length > 2 && data[0] == 'P' && (data[1] == '5' || data[1] == '6'))
                return Netpbm(data);
            if (data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
                return Png(data);
            throw new InvalidDataException("unknown format");
        }

        private static (byte[], int, int) Netpbm(byte[] data)
        {
            var position = 2;
            int Next()
            {
                while (char.IsWhiteSpace((char)data[position]) || data[position] == '#')
                    if (data[position] == '#')
                        while (data[position] != '\n') position++;
                    else
                        position++;
                var start = position;
                while (char.IsDigit((char)data[position]))
                    position++;
                return int.Parse(Encoding.ASCII.GetString(data, start, position - start));
            }
            var width = Next();
            var height = Next();
            // Netpbm allows a maximum value up to 65535 with two-byte samples, but this reader
            // accepts only one-byte samples.
            if (Next() > 255)
                throw new InvalidDataException("16-bit samples");
            position++;
            var channels = data[1] == '5' ? 1 : 3;
            var gray = new byte[width * height];
            for (var i = 0; i < gray.Length; i++)
                gray[i] = channels == 1 ? data[position + i] : Luma(data[position + 3 * i], data[position + 3 * i + 1], data[position + 3 * i + 2]);
            return (gray, width, height);
        }

        /// <summary>8-bit, non-interlaced PNG of grey, grey+alpha, RGB, RGBA or palette pixels.</summary>
        private static (byte[], int, int) Png(byte[] data)
        {
            int BigEndian(int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
            int width = 0, height = 0, colorType = 0;
            byte[] palette = null;
            using var compressed = new MemoryStream();
            for (var at = 8; at + 8 <= data.Length;)
            {
                var length = BigEndian(at);
                var type = Encoding.ASCII.GetString(data, at + 4, 4);
                if (type == "IHDR")
                {
                    width = BigEndian(at + 8);
                    height = BigEndian(at + 12);
                    colorType = data[at + 17];
                    // PNG also allows bit depths of 1, 2, 4 and 16 and Adam7 interlacing, which
                    // this reader rejects.
                    if (data[at + 16] != 8 || data[at + 20] != 0)
                        throw new InvalidDataException("only 8-bit non-interlaced PNG");
                }
                else if (type == "PLTE")
                    palette = data.AsSpan(at + 8, length).ToArray();
                else if (type == "IDAT")
                    compressed.Write(data, at + 8, length);
                at += 12 + length;
            }
            var channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => throw new InvalidDataException($"PNG colour type {colorType}") };
            compressed.Position = 0;
            using var inflate = new ZLibStream(compressed, CompressionMode.Decompress);
            using var raw = new MemoryStream();
            inflate.CopyTo(raw);
            var bytes = raw.ToArray();
            var stride = width * channels;
            var previous = new byte[stride];
            var gray = new byte[width * height];
            for (var y = 0; y < height; y++)
            {
                var filter = bytes[y * (stride + 1)];
                var line = bytes.AsSpan(y * (stride + 1) + 1, stride).ToArray();
                for (var x = 0; x < stride; x++)
                {
                    int a = x >= channels ? line[x - channels] : 0, b = previous[x], c = x >= channels ? previous[x - channels] : 0;
                    line[x] = (byte)(line[x] + filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0
                    });
                }
                for (var x = 0; x < width; x++)
                {
                    var p = x * channels;
                    gray[y * width + x] = colorType switch
                    {
                        0 or 4 => line[p],
                        3 => Luma(palette[3 * line[p]], palette[3 * line[p] + 1], palette[3 * line[p] + 2]),
                        _ => Luma(line[p], line[p + 1], line[p + 2])
                    };
                }
                previous = line;
            }
            return (gray, width, height);
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static byte Luma(byte r, byte g, byte b) => (byte)((r * 299 + g * 587 + b * 114) / 1000);
    }
}
