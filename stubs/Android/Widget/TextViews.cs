// Stand-in for Mono.Android's Android.Widget text and button views (not served by NuGet here): TextView keeps its text,
// hint, colour, typeface and lines, and fires its text watchers and events when the text changes; EditText is what the
// device types into; compound buttons keep their checked state and fire CheckedChange; Toast records its text for
// the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        ICharSequence text = new Java.Lang.String("");

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet xml)
            {
                var value = xml.Android("text");
                if (value != null)
                    text = new Java.Lang.String(value);
                Hint = xml.Android("hint");
            }
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Text
        {
            get => text.ToString();
            set => SetText(new Java.Lang.String(value ?? ""), BufferType.Normal);
        }

        public ICharSequence TextFormatted
        {
            get => text;
            set => SetText(value, BufferType.Normal);
        }

        public string Hint { get; set; }
        public float TextSize { get; set; } = 14f;
        public Typeface Typeface { get; set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public GravityFlags Gravity { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public InputTypes InputType { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public MatchOptions AutoLinkMask { get; set; }
        public bool LinksClickable { get; set; } = true;
        public PaintFlags PaintFlags { get; set; }
        public Paint Paint { get; } = new Paint();

        // No line breaking on this device: one line per line of the text, up to MaxLines.
        public int LineCount => System.Math.Min(text.ToString().Split('\n').Length, MaxLines);

        public Layout Layout => new Layout(text.ToString());

        public int Length() => text.Length();

        public void SetText(string value) => Text = value;

        public void SetText(int resid) => Text = Context.Resources.GetString(resid);

        public void SetText(ICharSequence value, BufferType type) => ChangeText(value ?? new Java.Lang.String(""));

        public void SetText(string value, BufferType type) => ChangeText(new Java.Lang.String(value ?? ""));

        public void Append(string value) => ChangeText(new Java.Lang.String(text.ToString() + value));

        public void Append(ICharSequence value) => ChangeText(new SpannableStringBuilder(text).Append(value));

        public int TotalPaddingTop => PaddingTop;

        // Android's layout pass before drawing; this device draws nothing.
        public virtual bool OnPreDraw() => true;

        public void SetHint(int resid) => Hint = Context.Resources.GetString(resid);

        // Like Android, every setText tells the text's listeners.
        internal virtual void ChangeText(ICharSequence value)
        {
            var old = text.ToString();
            text = value;
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length()));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(value)));
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetTextColor(Color color) { }

        public void SetTextColor(ColorStateList colors) { }

        public void SetHintTextColor(Color color) { }

        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        public void SetTypeface(Typeface tf) => Typeface = tf;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public void SetMaxWidth(int maxPixels) { }

        public void SetMinHeight(int minPixels) { }

        public void SetHeight(int pixels) { }

        public void SetCursorVisible(bool visible) { }

        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }

        public void SetHighlightColor(Color color) { }

        public sealed class BufferType : Java.Lang.Object
        {
            BufferType()
            {
            }

            public static BufferType Normal { get; } = new BufferType();
            public static BufferType Spannable { get; } = new BufferType();
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                ActionId = actionId;
            }

            public Android.Views.InputMethods.ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Focusable = true;
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Error { get; set; }
        public bool ShowSoftInputOnFocus { get; set; } = true;

        // Like Android, a change of the text hides the field's error (the text's listeners may set it again).
        internal override void ChangeText(ICharSequence value)
        {
            Error = null;
            base.ChangeText(value);
        }

        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet xml && xml.Android("checked") == "true")
                isChecked = true;
        }

        public ColorStateList ButtonTintList { get; set; }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this);
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // A radio button is checked by a click, never unchecked.
        public override void Toggle()
        {
            if (!Checked)
                Checked = true;
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void Check(int id)
        {
            var button = FindViewById<RadioButton>(id);
            if (button != null)
                button.Checked = true;
        }

        internal void ChildChecked(CompoundButton button)
        {
            if (!button.Checked)
                return;
            foreach (var other in Children.OfType<RadioButton>())
            {
                if (other != button)
                    other.Checked = false;
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is XmlAttributeSet xml)
            {
                int src = LayoutInflater.IdOf(xml.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "src"));
                if (src != NoId)
                    Drawable = new Drawable { ResourceId = src };
            }
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }
        public Android.Net.Uri ImageUri { get; private set; }

        public virtual void SetImageResource(int resId)
        {
            ImageUri = null;
            Drawable = resId == 0 ? null : new Drawable { ResourceId = resId };
        }

        public virtual void SetImageBitmap(Bitmap bitmap)
        {
            ImageUri = null;
            Drawable = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            ImageUri = null;
            Drawable = drawable;
        }

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            ImageUri = uri;
            Drawable = null;
        }

        public void SetScaleType(ScaleType scaleType) { }

        public void SetColorFilter(Color color) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            readonly string name;

            ScaleType(string name)
            {
                this.name = name;
            }

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public override string ToString() => name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
        }

        public string Text { get; private set; }
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text };

        public static Toast MakeText(Context context, ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.Resources.GetString(resId), duration);

        public void SetText(string text) => Text = text;

        public void Show() => DeviceHost.ShowToast(Text ?? (View as TextView)?.Text ?? (View as ViewGroup)?.Children.OfType<TextView>().FirstOrDefault()?.Text);
    }
}
