/*
 * Binds a list of header strings and their HTML child texts to an expandable list. Each header
 * string is also the key into the child dictionary, so both lookups go through the header list by
 * group position. Child views render the HTML with tappable links. MakeLinksSendAnalytics then
 * replaces every URL span with an AnalyticsClickableSpan. On a tap, that span first reports an
 * analytics event when the hosting activity supports it, and then opens the link with a view
 * intent.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Autofac;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Services;
using MyLibrary.Helpers;
using MyLibrary.Managers;

namespace MyLibrary.Adapters
{
    public class FaqExpandableListAdapter : BaseExpandableListAdapter
    {

        private readonly Activity _context;

        /// <summary>
        /// Group order comes from this list, and each entry must also be a key in _listDataChild.
        /// </summary>
        private readonly List<string> _listDataHeader; // header titles
        /// <summary>
        /// Maps a header title to its child texts. A header with no matching key makes GetChild and
        /// GetChildrenCount throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, List<string>> _listDataChild;

        public FaqExpandableListAdapter(Activity context, List<string> listDataHeader, Dictionary<string, List<string>> listDataChild)
        {
            _context = context;
            // Null arguments become empty collections, so GroupCount reports 0 instead of failing.
            _listDataHeader = listDataHeader ?? new List<string>();
            _listDataChild = listDataChild ?? new Dictionary<string, List<string>>();
        }

        public override int GroupCount
        {
            get { return _listDataHeader.Count; }
        }

        public override bool HasStableIds
        {
            get { return false; }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Resolves the header title first and then indexes that header's child list. The
            // string is converted to a Java.Lang.Object and cast back to string in GetChildView.
            return _listDataChild[_listDataHeader[groupPosition]][childPosition];
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // The id is just the child position, so it is unique only within one group.
            return childPosition;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.FaqListItemChild, null);
            }

            var txtListChild = convertView.FindViewById<TextView>(Resource.Id.lblListItem);
            // Without LinkMovementMethod, taps on the clickable spans would not reach their
            // OnClick.
            txtListChild.MovementMethod = LinkMovementMethod.Instance;
            var childText = (string)GetChild(groupPosition, childPosition);
            // Html.FromHtml turns anchor tags into URLSpan objects. The text must be assigned
            // before MakeLinksSendAnalytics runs, because that method reads TextFormatted back to
            // find those spans.
            txtListChild.TextFormatted = Html.FromHtml(childText);
            MakeLinksSendAnalytics(txtListChild);
            return convertView;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _listDataChild[_listDataHeader[groupPosition]].Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return _listDataHeader[groupPosition];
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {

            var headerTitle = (string)GetGroup(groupPosition);
            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.FaqListItemGroup, null);
            }

            var lblListHeader = convertView.FindViewById<TextView>(Resource.Id.lblListHeader);
            lblListHeader.Text = headerTitle;
            var appSettingsManager = DependencyContainer.Container.Resolve<AppSettingsManager>();
            // An expanded group gets the dark-blue title color and a collapsed one gets
            // header_title. This is reapplied on every bind, so recycled views show the right
            // color.
            lblListHeader.SetTextColor(ColorHelper.GetColor(_context, isExpanded ? Resource.Color.myaccount_item_title_dark_blue : Resource.Color.header_title));

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        private void MakeLinksSendAnalytics(TextView textView)
        {

            // Copies the formatted text into a mutable builder so spans can be removed and
            // re-added.
            var strBuilder = new SpannableStringBuilder(textView.TextFormatted);
            var urls = strBuilder.GetSpans(0, strBuilder.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
            foreach (Android.Text.Style.URLSpan span in urls)
            {
                var start = strBuilder.GetSpanStart(span);
                var end = strBuilder.GetSpanEnd(span);
                // Extracts the visible link text. For example, a span from 10 to 14 gives
                // Substring(10, 4).
                var str = strBuilder.ToString().Substring(start, end - start);
                var flags = strBuilder.GetSpanFlags(span);
                // The URLSpan is removed before the replacement is set on the same range with the
                // same flags, so only the analytics span handles the tap.
                strBuilder.RemoveSpan(span);
                var myspan = new AnalyticsClickableSpan(_context);
                myspan.AnalyticsElementText = str;
                myspan.Url = span.URL;
                strBuilder.SetSpan(myspan, start, end, flags);
            }
            // Reassigns the rebuilt text, because edits to the builder do not reach the view on
            // their own.
            textView.TextFormatted = strBuilder;
        }

        public class AnalyticsClickableSpan : ClickableSpan
        {
            Context _context;
            public string AnalyticsElementText { get; set; }
            public string Url { get; set; }

            public AnalyticsClickableSpan(Context context)
            {
                _context = context;
            }

            public override void OnClick(View v)
            {
                // Analytics is sent only when the context implements both interfaces. Opening the
                // link does not depend on this check.
                if (_context is ISendAnalytics sendAnalytics && _context is IAnalyticsScreen analyticsScreen)
                {
                    // The label has the form [screen name].[FAQ_element].[link text].
                    sendAnalytics.SendAnalytics("ML_ACTION", $"[{analyticsScreen.GetAnalyticsScreenName()}].[{"FAQ_element"}].[{AnalyticsElementText}]", "source");
                }

                // An empty URL ends the click after any analytics call, without starting an
                // activity.
                if (string.IsNullOrEmpty(Url)) return;

                var intent = new Intent(Intent.ActionView);
                intent.SetData(Android.Net.Uri.Parse(Url));
                _context.StartActivity(intent);
            }
        }
    }
}
