using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace EventApp.HelperClasses
{
    // Indents the first lines of a text by the width of the picture it flows around.
    public class MyLeadingMarginSpan2 : Java.Lang.Object, LeadingMarginSpan.ILeadingMarginSpan2
    {
        private readonly int lines;
        private readonly int margin;

        public MyLeadingMarginSpan2(int lines, int margin)
        {
            this.lines = lines;
            this.margin = margin;
        }

        public int LeadingMarginLineCount => lines;

        public int GetLeadingMargin(bool first) => first ? margin : 0;

        public void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, Java.Lang.ICharSequence text, int start, int end, bool first, Layout layout)
        {
        }
    }
}
