// Stands in for Android.Text, Android.Text.Method and Android.Text.Style: styled text with spans, HTML to text, text
// watchers and input types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 0x21
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        NumberVariationPassword = 0x10,
        TextVariationPassword = 0x80
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0
    }

    public interface ISpanned : ICharSequence
    {
        internal List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> SpanList { get; }
    }

    public interface ISpannable : ISpanned
    {
    }

    public interface IEditable : ISpannable
    {
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string text;
        private readonly List<(Java.Lang.Object, int, int, SpanTypes)> spans = new();

        private SpannableString(string text) { this.text = text ?? string.Empty; }

        List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> ISpanned.SpanList => spans;

        public static SpannableString ValueOf(string source) => new SpannableString(source);

        /// <summary>
        /// Each call adds another entry, with no range check; Android moves a span that is already
        /// attached, and throws when start or end lies outside the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end, flags));

        public override string ToString() => text;
    }

    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> spans = new();

        public SpannableStringBuilder() { }

        public SpannableStringBuilder(ICharSequence source)
        {
            text.Append(source?.ToString());
            if (source is ISpanned spanned)
                spans.AddRange(spanned.SpanList);
        }

        List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> ISpanned.SpanList => spans;

        public SpannableStringBuilder Append(string value)
        {
            text.Append(value);
            return this;
        }

        public int Length() => text.Length;

        public Java.Lang.Object[] GetSpans(int start, int end, Class kind) =>
            spans.Where(s => s.Start < end && s.End > start && (kind == null || kind.Type.IsInstanceOfType(s.Span))).Select(s => s.Span).ToArray();

        public int GetSpanStart(Java.Lang.Object what) => spans.FirstOrDefault(s => s.Span == what) is var s && s.Span != null ? s.Start : -1;

        public int GetSpanEnd(Java.Lang.Object what) => spans.FirstOrDefault(s => s.Span == what) is var s && s.Span != null ? s.End : -1;

        public SpanTypes GetSpanFlags(Java.Lang.Object what) => spans.FirstOrDefault(s => s.Span == what).Flags;

        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => s.Span == what);

        /// <summary>
        /// As in SpannableString, a span set twice is listed twice here, where Android keeps one
        /// entry.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end, flags));

        public override string ToString() => text.ToString();
    }

    /// <summary>HTML to styled text: the text as shown, links as URL spans.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The flags are ignored. Only a, br and the closing p, div and li tags leave a mark;
        /// Android also turns tags such as b, i and img into style and image spans.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var result = new SpannableStringBuilder();
            var html = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            var tags = new Regex(@"<(/?)(\w+)([^>]*)>", RegexOptions.IgnoreCase);
            var position = 0;
            var links = new Stack<(string Href, int Start)>();
            foreach (Match tag in tags.Matches(html))
            {
                result.Append(WebUtility.HtmlDecode(html.Substring(position, tag.Index - position)));
                position = tag.Index + tag.Length;
                var closing = tag.Groups[1].Value == "/";
                var name = tag.Groups[2].Value.ToLowerInvariant();
                if (name == "br" || (closing && (name == "p" || name == "div" || name == "li")))
                    result.Append("\n");
                else if (name == "a" && !closing)
                    links.Push((Regex.Match(tag.Groups[3].Value, "href\\s*=\\s*[\"']([^\"']*)[\"']").Groups[1].Value, result.Length()));
                else if (name == "a" && links.Count > 0)
                {
                    var (href, start) = links.Pop();
                    result.SetSpan(new Style.URLSpan(href), start, result.Length(), SpanTypes.ExclusiveExclusive);
                }
            }
            result.Append(WebUtility.HtmlDecode(html.Substring(position)));
            return result;
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public ICharSequence Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(ICharSequence s, int start, int count, int after);

        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public interface ITransformationMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        /// <summary>
        /// The style is dropped, unlike Android, where the span keeps it and draws text with it.
        /// </summary>
        public StyleSpan(TypefaceStyle style) { }
    }

    public class ImageSpan : Java.Lang.Object
    {
        public ImageSpan(Context context, int resourceId) { }
    }

    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);
    }

    /// <summary>A link: a tap opens its URL in the browser.</summary>
    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }

        public string URL { get; }

        public override void OnClick(View widget)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(URL));
            widget.Context.StartActivity(intent);
        }
    }
}
