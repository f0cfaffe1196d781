using System;
using Android.Graphics;
using Android.Text.Style;
using Android.Views;

namespace EventApp.HelperClasses
{
	/// <summary>
	/// Custom clickable span for adding hyperrefs into textviews.
	/// </summary>
	public class CustomClickableSpan : ClickableSpan
	{
		public Action<View> Click;
		private Color _textColor;

		/// <summary>
		/// Initializes a new instance of the CustomClickableSpan class.
		/// </summary>
		/// <param name="textColor">Text color of the span.</param>
		public CustomClickableSpan(Color textColor)
		{
			_textColor = textColor;
		}

		/// <summary>
		/// Called when the span is clicked.
		/// </summary>
		/// <param name="widget">Widget.</param>
		public override void OnClick(View widget)
		{
			// Click is optional; with no handler assigned, a tap does nothing.
			if (Click != null)
			{
				Click(widget);
			}
		}

		/// <summary>
		/// Updates the draw state.
		/// </summary>
		/// <param name="ds">Text paint to update.</param>
		public override void UpdateDrawState(Android.Text.TextPaint ds)
		{
			// The base call applies the link color and underline; assigning _textColor afterwards
			// replaces only the color, so the underline stays.
			base.UpdateDrawState(ds);

			ds.Color = _textColor;
		}
	}
}
