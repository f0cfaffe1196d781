using Android.Graphics;

namespace EventApp.HelperClasses
{
    // A clickable span in the given colour, not underlined.
    public class CustomClickableSpanWithoutUnderline : CustomClickableSpan
    {
        public CustomClickableSpanWithoutUnderline(Color textColor) : base(textColor)
        {
        }

        public override void UpdateDrawState(Android.Text.TextPaint ds)
        {
            base.UpdateDrawState(ds);
            ds.UnderlineText = false;
        }
    }
}
