using Android.Views;
using Android.Widget;

namespace MyLibrary.Extensions
{
    public static class TextViewExtensions
    {
        /// <summary>
        /// Shows the text, or hides the view (Gone) when there is none.
        /// </summary>
        public static void SetTextAndVisibility(this TextView textView, string text)
        {
            textView.Text = text;
            textView.Visibility = string.IsNullOrWhiteSpace(text) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
