// Stands in for Android (Manifest, Resource), Android.Net, Android.Util and Android.Webkit as the app uses them; the
// network state follows the device console's offline/online.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidStandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }

    /// <summary>The platform's own resource ids.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
        }

        public static class Color
        {
            public const int Transparent = 0x0106000d;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text) { this.text = text; }

        /// <summary>Any text parses (as on Android); a bad one fails when it is used.</summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public override string ToString() => text;
    }

    /// <summary>This machine's network while the device is online; none while it is offline.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public Network[] GetAllNetworks() => Device.Current.Connected ? new[] { new Network() } : Array.Empty<Network>();

        public NetworkInfo GetNetworkInfo(Network network) => new NetworkInfo(Device.Current.Connected);

        public LinkProperties GetLinkProperties(Network network) => new LinkProperties();
    }

    public class Network : Java.Lang.Object
    {
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(bool connected) { IsConnected = connected; }

        public bool IsConnected { get; }
    }

    public class LinkProperties : Java.Lang.Object
    {
        public IList<RouteInfo> Routes { get; } = new List<RouteInfo> { new RouteInfo() };

        /// <summary>The name servers this machine is set up with.</summary>
        public IList<Java.Net.InetAddress> DnsServers
        {
            get
            {
                const string resolvConf = "/etc/resolv.conf";
                if (!File.Exists(resolvConf))
                    return new List<Java.Net.InetAddress>();
                return File.ReadAllLines(resolvConf)
                    .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    .Where(parts => parts.Length > 1 && parts[0] == "nameserver")
                    .Select(parts => new Java.Net.InetAddress(parts[1]))
                    .ToList();
            }
        }
    }

    public class RouteInfo : Java.Lang.Object
    {
        public bool IsDefaultRoute => true;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    /// <summary>The stand-in phone's screen: 1080 x 1920 pixels at 480 dpi.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;

        public int DensityDpi { get; set; } = 480;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        internal void CopyFrom(DisplayMetrics other)
        {
            Density = other.Density;
            DensityDpi = other.DensityDpi;
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;
        }
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip or ComplexUnitType.Sp => value * metrics.Density,
            ComplexUnitType.In => value * metrics.DensityDpi,
            ComplexUnitType.Pt => value * metrics.DensityDpi / 72f,
            ComplexUnitType.Mm => value * metrics.DensityDpi / 25.4f,
            _ => value
        };
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    /// <summary>A web page view: it shows the address, or the text of the HTML, it was given; "tap" on a link's text follows it.</summary>
    public class WebView : Android.Views.View
    {
        private WebViewClient client;
        private Android.Text.ISpanned page;

        public WebView(Android.Content.Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();

        internal string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            Url = url;
            page = null;
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            var shown = System.Text.RegularExpressions.Regex.Replace(data ?? string.Empty, "<(script|style)[^>]*>.*?</\\1>", string.Empty,
                System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            Url = null;
            page = Android.Text.Html.FromHtml(shown);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => LoadData(data, mimeType, encoding);

        /// <summary>The page's links: their text and address.</summary>
        internal IEnumerable<(string Text, string Url)> Links =>
            page?.SpanList.Where(s => s.Span is Android.Text.Style.URLSpan).Select(s => (page.ToString().Substring(s.Start, s.End - s.Start), ((Android.Text.Style.URLSpan)s.Span).URL))
            ?? Enumerable.Empty<(string, string)>();

        /// <summary>A link was tapped: the client may take it, else the page goes there.</summary>
        internal void Follow(string url)
        {
            if (client?.ShouldOverrideUrlLoading(this, url) != true)
                LoadUrl(url);
        }

        internal override string Describe() =>
            (Url != null ? " url " + Url : page != null ? $" html \"{page.ToString().Trim().Replace("\n", "\\n")}\"" : "") + base.Describe();
    }
}

namespace Android.Provider
{
    // Imported by the app, no member used.
    internal static class Namespace { }
}

namespace Android.Gms.Extensions
{
    // Imported by the app, no member used.
    internal static class Namespace { }
}
