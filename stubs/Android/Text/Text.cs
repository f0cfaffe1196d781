// Stand-in for Mono.Android's Android.Text and its Style, Method, Util and Format namespaces (not served by NuGet
// here): spannable text that keeps its spans (links, styles) over character ranges, HTML turned into such text, links
// found by Linkify, text watchers' event arguments, and a plain one-line-per-line text layout.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        UserShift = 24,
    }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Class type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
    }

    // Text with spans; SpannableString and SpannableStringBuilder are this with or without editing.
    public abstract class SpannableBase : Java.Lang.Object, ISpannable
    {
        internal readonly StringBuilder Chars = new StringBuilder();
        internal readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        protected SpannableBase(ICharSequence source)
        {
            if (source == null)
                return;
            Chars.Append(source.ToString());
            if (source is SpannableBase spanned)
                Spans.AddRange(spanned.Spans);
        }

        public int Length() => Chars.Length;
        public char CharAt(int index) => Chars[index];
        public override string ToString() => Chars.ToString();
        public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void GetChars(int start, int end, char[] dest, int destoff) => Chars.CopyTo(start, dest, destoff, end - start);

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > Chars.Length || start > end)
                throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + end + ") ends beyond length " + Chars.Length);
            RemoveSpan(what);
            Spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.What == what);

        // The spans of the type that overlap start..end.
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) => Spans
            .Where(s => type.Type.IsInstanceOfType(s.What) && s.Start <= end && s.End >= start
                && !(start != end && s.Start != s.End && (s.Start == end || s.End == start)))
            .Select(s => s.What).ToArray();

        public int GetSpanStart(Java.Lang.Object tag) => Spans.Where(s => s.What == tag).Select(s => s.Start).DefaultIfEmpty(-1).First();
        public int GetSpanEnd(Java.Lang.Object tag) => Spans.Where(s => s.What == tag).Select(s => s.End).DefaultIfEmpty(-1).First();
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Spans.Where(s => s.What == tag).Select(s => s.Flags).FirstOrDefault();
    }

    public class SpannableString : SpannableBase
    {
        public SpannableString(string source) : base(new Java.Lang.String(source))
        {
        }

        public SpannableString(ICharSequence source) : base(source)
        {
        }
    }

    public class SpannableStringBuilder : SpannableBase, IEditable
    {
        public SpannableStringBuilder() : base(null)
        {
        }

        public SpannableStringBuilder(string text) : base(new Java.Lang.String(text))
        {
        }

        public SpannableStringBuilder(ICharSequence text) : base(text)
        {
        }

        // The part start..end of the text, with the spans over it.
        public SpannableStringBuilder(ICharSequence text, int start, int end) : base(text)
        {
            Chars.Remove(end, Chars.Length - end).Remove(0, start);
            for (int i = Spans.Count - 1; i >= 0; i--)
            {
                var span = Spans[i];
                if (span.End < start || span.Start > end)
                    Spans.RemoveAt(i);
                else
                    Spans[i] = (span.What, System.Math.Max(span.Start, start) - start, System.Math.Min(span.End, end) - start, span.Flags);
            }
        }

        public static SpannableStringBuilder ValueOf(ICharSequence source) => source as SpannableStringBuilder ?? new SpannableStringBuilder(source);

        public static SpannableStringBuilder ValueOf(string source) => new SpannableStringBuilder(source);

        public SpannableStringBuilder Append(string text) => Insert(Chars.Length, new Java.Lang.String(text));

        public SpannableStringBuilder Append(ICharSequence text) => Insert(Chars.Length, text);

        public SpannableStringBuilder Insert(int where, string text) => Insert(where, new Java.Lang.String(text));

        public SpannableStringBuilder Insert(int where, ICharSequence text) => Replace(where, where, text);

        public SpannableStringBuilder Replace(int start, int end, string text) => Replace(start, end, new Java.Lang.String(text));

        public SpannableStringBuilder Delete(int start, int end) => Replace(start, end, new Java.Lang.String(""));

        // Replaces start..end with the text; spans after it move, spans of the text come with it.
        public SpannableStringBuilder Replace(int start, int end, ICharSequence text)
        {
            string inserted = text?.ToString() ?? "";
            int delta = inserted.Length - (end - start);
            Chars.Remove(start, end - start).Insert(start, inserted);
            for (int i = 0; i < Spans.Count; i++)
            {
                var span = Spans[i];
                int spanStart = span.Start >= end && !(span.Start == start && start == end && span.Flags == SpanTypes.InclusiveInclusive) ? span.Start + delta : System.Math.Min(span.Start, start + inserted.Length);
                int spanEnd = span.End >= end ? span.End + delta : System.Math.Min(span.End, start + inserted.Length);
                Spans[i] = (span.What, spanStart, System.Math.Max(spanStart, spanEnd), span.Flags);
            }
            if (text is SpannableBase spanned)
            {
                foreach (var span in spanned.Spans)
                    Spans.Add((span.What, span.Start + start, span.End + start, span.Flags));
            }
            return this;
        }
    }

    [Flags]
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    // HTML to spanned text: block tags make line breaks, <a href> makes a URLSpan, <b>/<i>/<u> styles.
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var result = new SpannableStringBuilder();
            var open = new Stack<(string Tag, int Start, string Href)>();
            bool skip = false;
            foreach (Match token in Regex.Matches(source ?? "", @"<(/?)([a-zA-Z0-9]+)([^>]*)>|<!--.*?-->|([^<]+|<)", RegexOptions.Singleline))
            {
                if (token.Groups[4].Success)
                {
                    if (!skip)
                    {
                        string text = Regex.Replace(System.Net.WebUtility.HtmlDecode(token.Value), @"\s+", " ");
                        if (text.StartsWith(" ") && (result.Length() == 0 || char.IsWhiteSpace(result.CharAt(result.Length() - 1))))
                            text = text.TrimStart();
                        result.Append(text);
                    }
                    continue;
                }
                if (!token.Groups[2].Success)
                    continue;
                string tag = token.Groups[2].Value.ToLowerInvariant();
                bool closing = token.Groups[1].Value == "/";
                switch (tag)
                {
                    case "script":
                    case "style":
                        skip = !closing;
                        break;
                    case "br":
                        result.Append("\n");
                        break;
                    case "p":
                    case "div":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                    case "ul":
                    case "ol":
                    case "li":
                        Paragraph(result, tag == "li" ? 1 : 2);
                        break;
                    case "a":
                    case "b":
                    case "strong":
                    case "i":
                    case "em":
                    case "u":
                        if (!closing)
                        {
                            var href = Regex.Match(token.Groups[3].Value, "href\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
                            open.Push((tag, result.Length(), href.Success ? System.Net.WebUtility.HtmlDecode(href.Groups[1].Value) : null));
                        }
                        else if (open.Count > 0 && open.Peek().Tag == tag)
                        {
                            var start = open.Pop();
                            var span = SpanFor(tag, start.Href);
                            if (span != null && start.Start < result.Length())
                                result.SetSpan(span, start.Start, result.Length(), SpanTypes.ExclusiveExclusive);
                        }
                        break;
                }
            }
            int end = result.Length();
            while (end > 0 && char.IsWhiteSpace(result.CharAt(end - 1)))
                end--;
            return end < result.Length() ? result.Delete(end, result.Length()) : result;
        }

        static Java.Lang.Object SpanFor(string tag, string href)
        {
            switch (tag)
            {
                case "a": return href == null ? null : new URLSpan(href);
                case "b":
                case "strong": return new StyleSpan(TypefaceStyle.Bold);
                case "i":
                case "em": return new StyleSpan(TypefaceStyle.Italic);
                default: return new UnderlineSpan();
            }
        }

        static void Paragraph(SpannableStringBuilder text, int newlines)
        {
            if (text.Length() == 0)
                return;
            int trailing = 0;
            for (int i = text.Length() - 1; i >= 0 && text.CharAt(i) == '\n'; i--)
                trailing++;
            for (; trailing < newlines; trailing++)
                text.Append("\n");
        }
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            TruncateAt()
            {
            }

            public static TruncateAt End { get; } = new TruncateAt();
        }
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
        }

        public ICharSequence Text { get; }
        public int Start { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
        }
    }

    public class TextPaint : Paint
    {
        public bool UnderlineText { get; set; }
    }

    // One line per line of the text (this device breaks no lines).
    public class Layout : Java.Lang.Object
    {
        readonly string text;

        internal Layout(string text)
        {
            this.text = text;
        }

        public int LineCount => text.Split('\n').Length;

        public int GetLineEnd(int line)
        {
            int end = 0;
            var lines = text.Split('\n');
            for (int i = 0; i <= line && i < lines.Length; i++)
                end += lines[i].Length + (i < lines.Length - 1 ? 1 : 0);
            return end;
        }

        public int GetEllipsisCount(int line) => 0;
    }

    public class StaticLayout : Layout
    {
        StaticLayout() : base("")
        {
        }
    }

    public class DynamicLayout : Layout
    {
        DynamicLayout() : base("")
        {
        }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        protected ClickableSpan()
        {
        }

        public abstract void OnClick(View widget);

        public virtual void UpdateDrawState(TextPaint ds) => ds.UnderlineText = true;
    }

    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }

        public override void OnClick(View widget)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(URL));
            widget.Context.StartActivity(intent);
        }
    }

    // A span that indents the first lines of a paragraph; this device lays out no text, so nothing calls it.
    public abstract class LeadingMarginSpan
    {
        public interface ILeadingMarginSpan2 : IJavaObject
        {
        }
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }

    public class UnderlineSpan : CharacterStyle
    {
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public interface ITransformationMethod : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
        Email = EmailAddresses,
    }

    // Finds web addresses, e-mail addresses and phone numbers in text and makes them URLSpans.
    public static class Linkify
    {
        static readonly (MatchOptions Option, Regex Pattern, string Scheme)[] patterns =
        {
            (MatchOptions.WebUrls, new Regex(@"\b(?:https?://|www\.)[^\s<>""]+[^\s<>"".,;:!?)]", RegexOptions.IgnoreCase), "http://"),
            (MatchOptions.EmailAddresses, new Regex(@"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b"), "mailto:"),
            (MatchOptions.PhoneNumbers, new Regex(@"(?<![\w/])\+?[0-9][0-9 ()-]{6,}[0-9](?![\w/])"), "tel:"),
        };

        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            if (mask == 0)
                return false;
            foreach (var old in text.GetSpans(0, text.Length(), Class.FromType(typeof(URLSpan))))
                text.RemoveSpan(old);
            bool added = false;
            string value = text.ToString();
            var taken = new List<(int Start, int End)>();
            foreach (var pattern in patterns.Where(p => mask.HasFlag(p.Option)))
            {
                foreach (Match match in pattern.Pattern.Matches(value))
                {
                    if (taken.Any(t => match.Index < t.End && match.Index + match.Length > t.Start))
                        continue;
                    string url = match.Value;
                    if (pattern.Option != MatchOptions.WebUrls || !url.Contains("://"))
                        url = pattern.Scheme + (pattern.Option == MatchOptions.PhoneNumbers ? Regex.Replace(url, "[^0-9+]", "") : url);
                    text.SetSpan(new URLSpan(url), match.Index, match.Index + match.Length, SpanTypes.ExclusiveExclusive);
                    taken.Add((match.Index, match.Index + match.Length));
                    added = true;
                }
            }
            return added;
        }

        public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask)
        {
            var spannable = new SpannableString(text.TextFormatted);
            if (!AddLinks(spannable, mask))
                return false;
            text.SetText(spannable, Android.Widget.TextView.BufferType.Spannable);
            text.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            return true;
        }
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        // The device's user setting follows its locale.
        public static bool Is24HourFormat(Context context) => !CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("t");
    }
}
