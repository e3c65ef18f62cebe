using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;

namespace MyLibrary.Activities
{
    /// <summary>
    /// Shows the page at the extra Url inside the app, titled by the extra Title.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Locale)]
    public class WebPageActivity : BaseDrawerActivity
    {
        protected override int LayoutResource => Resource.Layout.WebPage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Title = GetStringFromIntent("Title");

            base.OnCreate(savedInstanceState);

            var webView = FindViewById<WebView>(Resource.Id.webPageWebView);
            // With a client, links open in this view rather than in a browser.
            webView.SetWebViewClient(new WebViewClient());
            webView.LoadUrl(GetStringFromIntent("Url"));
        }
    }
}
