/*
 * Keeps link navigation out of the hosting WebView: every URL load is sent to WebPageActivity
 * instead, titled after the network that the HTML snippet mentions.
 */
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using MyLibrary.Extensions;
using Android.Graphics;

namespace MyLibrary.Activities
{
    public class SocialMediaWebViewClient : Android.Webkit.WebViewClient
    {

        public LibraryDashboardActivity Context { get; set; }

        public string SocialMediaHtmlSnippet { get; set; }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
        {
            var i = new Intent(Context, typeof(WebPageActivity));
            i.PutExtra("Title", SocialMediaName());
            i.PutExtra("Url", url);
            Context.StartActivity(i);
            // Returning true tells the WebView that the URL was handled here, so the WebView
            // itself does not load it.
            return true;
        }

        /// <summary>
        /// Checks for "twitter" before "facebook", so a snippet containing both is titled "Tweet";
        /// the match is case-sensitive, and any other snippet gets the default web view title.
        /// </summary>
        private string SocialMediaName() 
        {
            if (SocialMediaHtmlSnippet.Contains("twitter"))
            {
                return "Tweet";
            }
            if (SocialMediaHtmlSnippet.Contains("facebook"))
            {
                return "Facebook";
            }
            return Context.GetString(Resource.String.activity_title_webview);
        }
    }
}
