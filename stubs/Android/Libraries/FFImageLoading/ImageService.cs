// Stands in for Xamarin.FFImageLoading: loads an image from its URL (or the app's drawables) into an ImageViewAsync, with
// loading and error placeholders and a memory cache of the URLs loaded; the device counts the requests for its idle wait.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using AndroidStandIn;
using FFImageLoading.Views;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        internal static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Keeps only each loaded URL's width and height, in memory for the life of the process;
        /// FFImageLoading also caches decoded bitmaps in memory and image files on disk.
        /// </summary>
        internal static readonly ConcurrentDictionary<string, (int Width, int Height)> Cache = new();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url, ImageSource.Url);

        public TaskParameter LoadCompiledResource(string resourceName) => new TaskParameter(resourceName, ImageSource.CompiledResource);
    }
}

namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        Url,
        CompiledResource
    }

    public class TaskParameter
    {
        private readonly string path;
        private readonly ImageSource source;
        private string loadingPlaceholder;
        private string errorPlaceholder;
        private Action success;

        internal TaskParameter(string path, ImageSource source)
        {
            this.path = path;
            this.source = source;
        }

        /// <summary>
        /// The source argument is ignored here and in ErrorPlaceholder: a placeholder is always
        /// taken from the drawables by its file name without extension, whereas FFImageLoading
        /// loads it from the source it is given.
        /// </summary>
        public TaskParameter LoadingPlaceholder(string path, ImageSource source) { loadingPlaceholder = path; return this; }

        public TaskParameter ErrorPlaceholder(string path, ImageSource source) { errorPlaceholder = path; return this; }

        public TaskParameter Success(Action action) { success = action; return this; }

        public void Into(ImageViewAsync imageView) => _ = IntoAsync(imageView);

        /// <summary>Sets the image into the view on the UI thread; the task ends when it is there (or the error placeholder is).</summary>
        public async Task IntoAsync(ImageViewAsync imageView)
        {
            imageView.Loading = this;
            if (source == ImageSource.CompiledResource)
            {
                await Show(imageView, Resource(path), true);
                return;
            }
            if (ImageService.Cache.TryGetValue(path ?? string.Empty, out var cached))
            {
                await Show(imageView, new Android.Graphics.Drawables.Drawable(path, cached.Width, cached.Height), true);
                return;
            }
            if (loadingPlaceholder != null)
                await Show(imageView, Resource(loadingPlaceholder), false);
            Android.Graphics.Drawables.Drawable loaded = null;
            Device.HttpStarted();
            try
            {
                if (!Device.Current.Connected)
                    throw new HttpRequestException("no network");
                var bytes = await ImageService.Http.GetByteArrayAsync(path).ConfigureAwait(false);
                if (bytes.Length == 0)
                    throw new InvalidDataException("empty image");
                // Only the header is read, for a size; no pixels are decoded, whereas
                // FFImageLoading decodes the bitmap it shows.
                var size = ImageSize(bytes);
                ImageService.Cache[path] = size;
                loaded = new Android.Graphics.Drawables.Drawable(path, size.Width, size.Height);
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidDataException || e is InvalidOperationException || e is TaskCanceledException || e is UriFormatException)
            {
                Console.Error.WriteLine($"image {path}: {e.Message}");
            }
            finally
            {
                Device.HttpEnded();
            }
            if (loaded != null)
                await Show(imageView, loaded, true);
            else if (errorPlaceholder != null)
                await Show(imageView, Resource(errorPlaceholder), false);
        }

        private static Android.Graphics.Drawables.Drawable Resource(string file) => Android.Graphics.Drawables.Drawable.FromResource(Path.GetFileNameWithoutExtension(file));

        private Task Show(ImageViewAsync view, Android.Graphics.Drawables.Drawable drawable, bool done)
        {
            var shown = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Set()
            {
                if (view.Loading == this)
                {
                    view.Drawable = drawable;
                    if (done)
                        success?.Invoke();
                }
                shown.SetResult(true);
            }
            if (Device.Current.Ui.IsCurrent)
                Set();
            else
                Device.Current.Ui.Post(Set);
            return shown.Task;
        }

        /// <summary>Width and height from a PNG, GIF or JPEG header (-1 where the format is another).</summary>
        private static (int Width, int Height) ImageSize(byte[] b)
        {
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return (b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            if (b.Length > 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                return (b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
                for (var i = 2; i + 9 < b.Length;)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    var marker = b[i + 1];
                    var length = b[i + 2] << 8 | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                    i += 2 + length;
                }
            return (-1, -1);
        }
    }
}

namespace FFImageLoading.Views
{
    public class ImageViewAsync : Android.Widget.ImageView
    {
        public ImageViewAsync(Android.Content.Context context) : base(context) { }

        internal TaskParameter Loading { get; set; }
    }
}
