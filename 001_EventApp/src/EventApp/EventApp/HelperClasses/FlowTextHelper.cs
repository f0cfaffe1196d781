/*
 * Makes message text wrap around an image whose size comes from the normal_image_size dimension
 * resource. Each public method first checks a static flag set by the constructor, then clears the
 * text view, turns on auto-linking and sets the text. It then posts work to the view's queue, so
 * the rest runs once a text layout with a line count exists. That posted step works out how many
 * text lines the image height covers and attaches a MyLeadingMarginSpan2 with that line count and
 * a pixel width. It writes the shared linesCount and breakpoint fields, then removes the view's
 * RightOf layout rule.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Com.MS.Square.Android.Expandabletextview;


namespace EventApp.HelperClasses
{
    public class FlowTextHelper
    {
        /// <summary>
        /// Static, so it is shared by every instance: once any instance has been built on API level
        /// 8 or later it stays true, and nothing sets it back to false. Until then every public
        /// method returns at once.
        /// </summary>
        private static bool mNewClassAvailable = false;
        private Context ctx;
        /// <summary>
        /// Static and shared by all instances; each posted step and the layout listener overwrite
        /// it, so two flows running close together see each other's value.
        /// </summary>
        private static int linesCount = 0;
        /// <summary>
        /// Character offset where HTML text is split into a margin-padded head and an unpadded
        /// tail; it is set only inside the posted steps.
        /// </summary>
        private int breakpoint;

        public FlowTextHelper(Context ctx)
        {
            this.ctx = ctx;
            // The SDK level comes as a string and is parsed to an integer before the comparison.
            if (Integer.ParseInt(Android.OS.Build.VERSION.Sdk)
                    >= 8)
            {
                FlowTextHelper.mNewClassAvailable = true;
            }
        }

        /// <summary>
        /// Flows HTML text in the first child of an ExpandableTextView beside the image; the child
        /// is always cast to EllipsizeTextView. The thumbnailView and display arguments are not
        /// read.
        /// </summary>
        public void tryFlowText(string text, View thumbnailView,
      ExpandableTextView messageView, Android.Views.Display display, int addPadding)
        {
            if (!mNewClassAvailable)
            {
                return;
            }
            // The caller's addPadding is replaced, so the margin width is always the image size
            // plus 25 pixels.
            addPadding = 25;

           ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);
            // GetDimension returns pixels, and the value serves both as the image height for the
            // line estimate and, with padding, as the margin width: a 100 px dimension gives width
            // 125.
            int TARGET_LINES = (int)ctx.Resources.GetDimension(Resource.Dimension.normal_image_size);
            

            int width = (int)ctx.Resources.GetDimension(Resource.Dimension.normal_image_size) + addPadding;
            messageView.Measure(width, TARGET_LINES);
            int TotalPaddingTop = ((EllipsizeTextView)messageView.GetChildAt(0)).TotalPaddingTop;
            // The font size in pixels stands in for the height of one text line when the image
            // height is converted to a line count.
            float textLineHeight = ((EllipsizeTextView)messageView.GetChildAt(0)).Paint.TextSize;
            ((EllipsizeTextView)messageView.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;

            // The inner child gets the text parsed by Html.FromHtml, so the line count read later
            // reflects the rendered text rather than the raw tags.
            messageView.Text = text;
            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(Html.FromHtml(text), null);

            // Posting defers the rest until the view has had a chance to lay out, so Layout and
            // LineCount are normally available.
            messageView.Post(() => {
                var layout = ((EllipsizeTextView)messageView.GetChildAt(0)).Layout;

                // If no layout exists yet, OnPreDraw is called to build one, because LineCount and
                // GetLineEnd below need it.
                if (layout == null)
                {
                    ((EllipsizeTextView)messageView.GetChildAt(0)).OnPreDraw();
                    layout = ((EllipsizeTextView)messageView.GetChildAt(0)).Layout;
                }


                linesCount = layout.LineCount;

                // Short texts of one to three lines get no margin span: only a 20 px left padding,
                // and the early return keeps the RightOf rule in place.
                if (linesCount < 4)
                {
                    ((EllipsizeTextView)messageView.GetChildAt(0)).SetPadding(20, 0, 0, 0);
                    return;
                }

                //pad first lines
                var thumbHeightInLines = Java.Lang.Math.Round(TARGET_LINES / textLineHeight);

                // The line estimate above is the image height over the font size, rounded: 100 px
                // / 30 px = 3.33, giving 3 lines. The HTML is parsed again for spanning, and the
                // cast relies on Html.FromHtml returning a SpannableStringBuilder.
                SpannableStringBuilder span = (SpannableStringBuilder)Html.FromHtml(text);

                // Only text containing a literal "<br>" tag can be split; all other text gets a
                // single margin span over its whole length.
                if (text.Contains("<br>"))
                {

                    // When every line fits beside the image, the whole text carries the margin
                    // span.
                    if (linesCount <= thumbHeightInLines)
                    {
                        span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                    }
                    else
                    {
                        // GetLineEnd(thumbHeightInLines - 1) is the offset just past the last line
                        // beside the image: with 3 lines it is the end of line index 2.
                        breakpoint = layout.GetLineEnd(thumbHeightInLines - 1);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);


                        // The head, characters 0 up to breakpoint, is the only part that gets the
                        // margin span.
                        Android.Text.ISpannable pingspan = new SpannableStringBuilder(span, 0, breakpoint);
                        pingspan.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, pingspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(pingspan, null);

                        // A platform line separator is appended so the tail starts on a fresh line
                        // below the head.
                        Android.Text.ISpannable tapspan = new SpannableStringBuilder(JavaSystem.GetProperty("line.separator"));
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(tapspan);


                        // The tail runs from breakpoint to the end of the parsed text and is
                        // appended after the separator.
                        Android.Text.ISpannable longspan = new SpannableStringBuilder(span, breakpoint, span.Length());
                        longspan.SetSpan(null, 0, longspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(longspan);
                    }
                }

                else
                {
                    // Text without "<br>" is indented for the estimated line count over its whole
                    // length, with no split.
                    span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                    ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                }

                ((RelativeLayout.LayoutParams)messageView.LayoutParameters).RemoveRule(LayoutRules.RightOf);


            }
             );
        }

        /// <summary>
        /// Same flow as the overload above. In addition, it calls the DisplayAccesCodeScreen
        /// callback once the posted step has read the line count.
        /// </summary>
        public void tryFlowText(IDisplayCodeView displayCode,string text, View thumbnailView,
      ExpandableTextView messageView, Android.Views.Display display, int addPadding)
        {
            if (!mNewClassAvailable)
            {
                return;
            }
            addPadding = 25;

            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);
            int TARGET_LINES = (int)ctx.Resources.GetDimension(Resource.Dimension.normal_image_size);


            int width = (int)ctx.Resources.GetDimension(Resource.Dimension.normal_image_size) + addPadding;
            messageView.Measure(width, TARGET_LINES);
            int TotalPaddingTop = ((EllipsizeTextView)messageView.GetChildAt(0)).TotalPaddingTop;
            float textLineHeight = ((EllipsizeTextView)messageView.GetChildAt(0)).Paint.TextSize;
            ((EllipsizeTextView)messageView.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;

            messageView.Text = text;
            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(Html.FromHtml(text), null);

            messageView.Post(() => {
                var layout = ((EllipsizeTextView)messageView.GetChildAt(0)).Layout;

                if (layout == null)
                {
                    ((EllipsizeTextView)messageView.GetChildAt(0)).OnPreDraw();
                    layout = ((EllipsizeTextView)messageView.GetChildAt(0)).Layout;
                }
                linesCount = layout.LineCount;
                // Called before the fewer-than-four-lines check, so the callback runs on both the
                // early-return path and the spanning path.
                displayCode.DisplayAccesCodeScreen();
                if (linesCount < 4)
                {
                    ((EllipsizeTextView)messageView.GetChildAt(0)).SetPadding(20, 0, 0, 0);
                    return;
                }

                //pad first lines
                var thumbHeightInLines = Java.Lang.Math.Round(TARGET_LINES / textLineHeight);

                SpannableStringBuilder span = (SpannableStringBuilder)Html.FromHtml(text);

                if (text.Contains("<br>"))
                {

                    if (linesCount <= thumbHeightInLines)
                    {
                        span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                    }
                    else
                    {
                        breakpoint = layout.GetLineEnd(thumbHeightInLines - 1);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);


                        Android.Text.ISpannable pingspan = new SpannableStringBuilder(span, 0, breakpoint);
                        pingspan.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, pingspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(pingspan, null);

                        Android.Text.ISpannable tapspan = new SpannableStringBuilder(JavaSystem.GetProperty("line.separator"));
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(tapspan);


                        Android.Text.ISpannable longspan = new SpannableStringBuilder(span, breakpoint, span.Length());
                        longspan.SetSpan(null, 0, longspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(longspan);
                    }
                }

                else
                {
                    span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                    ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                }

                ((RelativeLayout.LayoutParams)messageView.LayoutParameters).RemoveRule(LayoutRules.RightOf);


            }
             );
        }

        /// <summary>
        /// Variant with no image space: the line count and width are both zero, and the callback
        /// runs after the text is in place.
        /// </summary>
        public void tryFlowTextWithoutImage(IDisplayCodeView displayCode, string text, View thumbnailView,
     ExpandableTextView messageView, Android.Views.Display display, int addPadding)
        {
            if (!mNewClassAvailable)
            {
                return;
            }
            // Zero padding, zero width and zero target height mean the margin span below is built
            // with no lines and no width.
            addPadding = 0;

            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);
            int TARGET_LINES = 0;


            int width = 0 ;
            messageView.Measure(width, TARGET_LINES);
            ((EllipsizeTextView)messageView.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;

            // The child first gets the raw, unparsed text; the posted step replaces it with the
            // HTML-parsed span.
            messageView.Text = text;
            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(text, null);

            messageView.Post(() => {

                // No layout is read here; the line count and the image line count are both fixed
                // at zero.
                linesCount = 0;

                //pad first lines
                var thumbHeightInLines = 0;

                SpannableStringBuilder span = (SpannableStringBuilder)Html.FromHtml(text);

                if (text.Contains("<br>"))
                {

                    // With both values zero this condition holds, so the whole parsed text gets a
                    // margin span with zero lines and zero width.
                    if (linesCount <= thumbHeightInLines)
                    {
                        span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                    }
                    else
                    {
                        if (((EllipsizeTextView)messageView.GetChildAt(0)).Layout == null)
                        {
                            ((EllipsizeTextView)messageView.GetChildAt(0)).OnPreDraw();
                        }
                        breakpoint = ((EllipsizeTextView)messageView.GetChildAt(0)).Layout.GetLineEnd(thumbHeightInLines - 1);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);


                        Android.Text.ISpannable pingspan = new SpannableStringBuilder(span, 0, breakpoint);
                        pingspan.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, pingspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(pingspan, null);

                        Android.Text.ISpannable tapspan = new SpannableStringBuilder(JavaSystem.GetProperty("line.separator"));
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(tapspan);


                        Android.Text.ISpannable longspan = new SpannableStringBuilder(span, breakpoint, span.Length());
                        longspan.SetSpan(null, 0, longspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(longspan);
                    }
                }

                else
                {
                    span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                    ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                }

                ((RelativeLayout.LayoutParams)messageView.LayoutParameters).RemoveRule(LayoutRules.RightOf);

                // Unlike the image overload, the callback runs last, after the text is set and the
                // RightOf rule is removed.
                displayCode.DisplayAccesCodeScreen();

            }
             );
        }

        /// <summary>
        /// Same zero-margin flow as the overload above, without the DisplayAccesCodeScreen
        /// callback.
        /// </summary>
        public void tryFlowTextWithoutImage(string text, View thumbnailView,
     ExpandableTextView messageView, Android.Views.Display display, int addPadding)
        {
            if (!mNewClassAvailable)
            {
                return;
            }
            addPadding = 0;

            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);
            int TARGET_LINES = 0;


            int width = 0;
            messageView.Measure(width, TARGET_LINES);
            ((EllipsizeTextView)messageView.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;

            messageView.Text = text;
            ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(text, null);

            messageView.Post(() => {

                linesCount = 0;

                //pad first lines
                var thumbHeightInLines = 0;

                SpannableStringBuilder span = (SpannableStringBuilder)Html.FromHtml(text);

                if (text.Contains("<br>"))
                {

                    if (linesCount <= thumbHeightInLines)
                    {
                        span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                    }
                    else
                    {
                        if (((EllipsizeTextView)messageView.GetChildAt(0)).Layout == null)
                        {
                            ((EllipsizeTextView)messageView.GetChildAt(0)).OnPreDraw();
                        }
                        breakpoint = ((EllipsizeTextView)messageView.GetChildAt(0)).Layout.GetLineEnd(thumbHeightInLines - 1);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText("", null);


                        Android.Text.ISpannable pingspan = new SpannableStringBuilder(span, 0, breakpoint);
                        pingspan.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, pingspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(pingspan, null);

                        Android.Text.ISpannable tapspan = new SpannableStringBuilder(JavaSystem.GetProperty("line.separator"));
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(tapspan);


                        Android.Text.ISpannable longspan = new SpannableStringBuilder(span, breakpoint, span.Length());
                        longspan.SetSpan(null, 0, longspan.Length(), 0);
                        ((EllipsizeTextView)messageView.GetChildAt(0)).Append(longspan);
                    }
                }

                else
                {
                    span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                    ((EllipsizeTextView)messageView.GetChildAt(0)).SetText(span, null);
                }

                ((RelativeLayout.LayoutParams)messageView.LayoutParameters).RemoveRule(LayoutRules.RightOf);

            }
             );
        }

        /// <summary>
        /// Works on a plain TextView. It keeps the caller's addPadding and sets the text without
        /// HTML parsing. There is no "&lt;br&gt;" split and no minimum line count.
        /// </summary>
        public void tryFlowTextInformation(string text, View thumbnailView,
       TextView messageView, Android.Views.Display display, int addPadding)
        {
            if (!mNewClassAvailable)
            {
                return;
            }

            messageView.SetText("", null);
            int TARGET_LINES = (int)ctx.Resources.GetDimension(Resource.Dimension.normal_image_size);

            int width = (int)ctx.Resources.GetDimension(Resource.Dimension.normal_image_size) + addPadding;
            messageView.Measure(width, TARGET_LINES);
            int TotalPaddingTop = messageView.TotalPaddingTop;
            float textLineHeight = messageView.Paint.TextSize;
            messageView.AutoLinkMask = Android.Text.Util.MatchOptions.All;

            messageView.SetText(text, null);

            messageView.Post(() => {
                if (messageView.Layout == null)
                {
                    // OnPreDraw builds the layout when the post ran before one existed, so the
                    // LineCount read below has something to read.
                    messageView.OnPreDraw();
                }

                linesCount = messageView.Layout.LineCount;

                var thumbHeightInLines = Java.Lang.Math.Round(TARGET_LINES / textLineHeight);

                // A SpannableString over the raw text, so any HTML tags stay as literal
                // characters; the margin span covers the whole text.
                SpannableString span = new SpannableString(text);
                span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, span.Length(), 0);
                messageView.SetText(span, null);
                
                ((RelativeLayout.LayoutParams)messageView.LayoutParameters).RemoveRule(LayoutRules.RightOf);
            }
             );
        }

        /// <summary>
        /// Layout listener that flows text using fixed pixel sizes instead of dimension resources;
        /// it removes itself after its first call, so it runs once.
        /// </summary>
        private class MyGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            private TextView messageView;
            private string text;
            private View thumbnailView;
            private int addPadding;

            public MyGlobalLayoutListener(TextView messageView, string text, View thumbnailView, int addPadding)
            {
                this.messageView = messageView;
                this.text = text;
                this.thumbnailView = thumbnailView;
                this.addPadding = addPadding;
            }

            public void OnGlobalLayout()
            {
                // Fixed 190 px image height and 200 px plus padding for the margin width.
                int TARGET_LINES = 190;

                int width = 200+ addPadding;
                messageView.Measure(width, TARGET_LINES);
                int TotalPaddingTop = messageView.TotalPaddingTop;
                float textLineHeight = messageView.Paint.TextSize;
                // The line count is fixed at 14 rather than read from a layout, and it is written
                // to the outer class's shared static field.
                linesCount = 14;

                // Usable height over font size, rounded up: padding 10 and font size 40 give (190
                // - 10) / 40 = 4.5, so 5 lines.
                var thumbHeightInLines = (int)System.Math.Ceiling((double)((TARGET_LINES - TotalPaddingTop) / textLineHeight));

                SpannableString span = new SpannableString(text);
                // This holds only when the estimate reaches 14, that is when the font size is at
                // most about (190 - padding) / 13 pixels.
                if (linesCount <= thumbHeightInLines)
                {
                    span.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, thumbHeightInLines, 0);
                    messageView.SetText(span, null);
                }
                else
                {
                    // The split is at a fixed character offset of 170, not at a line end, so the
                    // text needs at least 170 characters.
                    var breakpoint = 170 ;
              

                    Android.Text.ISpannable pingspan = new SpannableStringBuilder(span, 0, breakpoint);
                    pingspan.SetSpan(new MyLeadingMarginSpan2(thumbHeightInLines, width), 0, pingspan.Length(), 0);
                    messageView.SetText(pingspan, null);
                  
                    Android.Text.ISpannable tapspan = new SpannableStringBuilder(JavaSystem.GetProperty("line.separator"));
                    messageView.Append(tapspan);

                    Android.Text.ISpannable longspan = new SpannableStringBuilder(span, breakpoint, span.Length());
                    // The tail gets a margin span with zero lines and zero width.
                    longspan.SetSpan(new MyLeadingMarginSpan2( 0, 0), 0, longspan.Length(), 0);
                    messageView.Append(longspan);
                 }

                ((RelativeLayout.LayoutParams)messageView.LayoutParameters).RemoveRule(LayoutRules.RightOf);
                // On API 16 and later, the newer RemoveOnGlobalLayoutListener is used; older
                // levels use the earlier RemoveGlobalOnLayoutListener name. Either call stops
                // further callbacks.
                if ((int)Build.VERSION.SdkInt >= 16)
                {
                    messageView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                }
                else
                {
                    messageView.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
                }
            }
        }

    }
}
