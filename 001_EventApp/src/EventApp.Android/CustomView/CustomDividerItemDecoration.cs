using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;

namespace EventApp.CustomView
{
    // Draws the divider below each item of a list but the last.
    public class CustomDividerItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Drawable divider;

        public CustomDividerItemDecoration(Drawable divider)
        {
            this.divider = divider;
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            if (divider == null)
                return;

            int left = parent.PaddingLeft;
            int right = parent.Width - parent.PaddingRight;
            for (int i = 0; i < parent.ChildCount - 1; i++)
            {
                var child = parent.GetChildAt(i);
                int top = child.Bottom;
                divider.SetBounds(left, top, right, top + divider.IntrinsicHeight);
                divider.Draw(c);
            }
        }
    }
}
