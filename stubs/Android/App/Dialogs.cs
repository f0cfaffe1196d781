// Stand-in for Mono.Android's Android.App dialogs (not served by NuGet here): a shown dialog is on the device's screen
// (see Android.Runtime.DeviceHost) with its content built as views: an AlertDialog's title, message, items and buttons
// are TextViews and Buttons that the device can read and press.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        bool created;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;
        IDialogInterfaceOnKeyListener keyListener;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        public Context Context { get; }
        public Window Window => window ?? (window = new Window(Context));
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public bool IsShowing { get; private set; }
        public string Title { get; private set; }
        internal bool Cancelable { get; private set; } = true;
        internal bool Dismissed { get; private set; }

        public event EventHandler CancelEvent;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void SetTitle(string title) => Title = title;
        public void SetTitle(int titleId) => SetTitle(Context.Resources.GetString(titleId));

        public void SetContentView(int layoutResID)
        {
            Window.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Content, true);
        }

        public void SetContentView(View view) => Window.SetContentView(view, null);

        public void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public bool RequestWindowFeature(int featureId) => Window.RequestFeature((WindowFeatures)featureId);

        public void SetCanceledOnTouchOutside(bool cancel) { }

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;

        public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) => keyListener = listener;

        public virtual void Show()
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
            if (IsShowing)
                return;
            IsShowing = true;
            Dismissed = false;
            OnStart();
            DeviceHost.ShowDialog(this);
        }

        public virtual void Hide()
        {
            IsShowing = false;
            DeviceHost.HideDialog(this);
        }

        public virtual void Dismiss()
        {
            if (Dismissed)
                return;
            Dismissed = true;
            IsShowing = false;
            DeviceHost.HideDialog(this);
            OnStop();
            dismissListener?.OnDismiss(this);
        }

        public void Cancel()
        {
            cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        // The device's back key while the dialog is on screen.
        internal void Back()
        {
            if (keyListener != null && keyListener.OnKey(this, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)))
                return;
            OnBackPressed();
        }

        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    public class AlertDialog : Dialog
    {
        public const int ThemeHoloLight = 3;

        readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        string[] items;
        EventHandler<DialogClickEventArgs> itemsHandler;
        View view;

        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }

        public void SetMessage(string message) => Message = message;

        public void SetView(View view) => this.view = view;

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Negative, text, handler);

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Neutral, text, handler);

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[(DialogButtonType)whichButton] = (text, handler);

        internal void SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
        {
            this.items = items;
            itemsHandler = handler;
        }

        // The alert's content as views: title, message, the caller's view, items, then the buttons.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            var content = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (!string.IsNullOrEmpty(Title))
                content.AddView(new TextView(Context) { Text = Title });
            if (!string.IsNullOrEmpty(Message))
                content.AddView(new TextView(Context) { Text = Message });
            if (view != null)
                content.AddView(view);
            for (int i = 0; items != null && i < items.Length; i++)
            {
                int which = i;
                var item = new TextView(Context) { Text = items[i], Clickable = true };
                item.Click += (s, e) =>
                {
                    itemsHandler?.Invoke(this, new DialogClickEventArgs(which));
                    Dismiss();
                };
                content.AddView(item);
            }
            foreach (var type in new[] { DialogButtonType.Neutral, DialogButtonType.Negative, DialogButtonType.Positive })
            {
                if (!buttons.TryGetValue(type, out var entry))
                    continue;
                var button = new Button(Context) { Text = entry.Text };
                button.Click += (s, e) =>
                {
                    entry.Handler?.Invoke(this, new DialogClickEventArgs((int)type));
                    Dismiss();
                };
                content.AddView(button);
            }
            SetContentView(content);
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            EventHandler dismissHandler;

            public Builder(Context context)
            {
                Context = context;
                dialog = new AlertDialog(context);
            }

            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Context Context { get; }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
            public Builder SetTitle(int titleId) { dialog.SetTitle(titleId); return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) { dialog.SetMessage(Context.Resources.GetString(messageId)); return this; }
            public Builder SetView(View view) { dialog.SetView(view); return this; }
            public Builder SetView(int layoutResId) { dialog.SetView(LayoutInflater.From(Context).Inflate(layoutResId, null)); return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Positive, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Context.Resources.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Negative, text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Context.Resources.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton((int)DialogButtonType.Neutral, text, handler); return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.SetItems(items, handler); return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.SetOnDismissListener(listener); return this; }

            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly DatePicker picker;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            picker = new DatePicker(context);
            picker.UpdateDate(year, month, dayOfMonth);
            SetView(picker);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => listener?.OnDateSet(picker, picker.Year, picker.Month, picker.DayOfMonth));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public DatePicker DatePicker => picker;

        public interface IOnDateSetListener : Java.Lang.IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly TimePicker picker;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            SetView(picker);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => listener?.OnTimeSet(picker, picker.Hour, picker.Minute));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public interface IOnTimeSetListener : Java.Lang.IJavaObject
        {
            void OnTimeSet(TimePicker view, int hourOfDay, int minute);
        }
    }
}

namespace Android.Widget
{
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public int Hour { get; set; }
        public int Minute { get; set; }
    }
}
