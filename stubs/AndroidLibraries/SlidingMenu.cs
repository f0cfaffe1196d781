// Stand-in for SlidingMenuSharp (not served by NuGet here): the menu behind an activity's content. Once the activity
// is created, the sliding menu takes the window's content above and holds the behind view (the menu), which is
// hidden until the menu shows (ShowMenu, Toggle) and hidden again when the content shows or the back key is let go.
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace SlidingMenuSharp
{
    public enum MenuMode
    {
        Left = 0,
        Right = 1,
        LeftRight = 2
    }

    public enum TouchMode
    {
        Margin = 0,
        Fullscreen = 1,
        None = 2
    }

    public class SlidingMenu : FrameLayout
    {
        readonly FrameLayout behind;
        readonly FrameLayout above;

        public SlidingMenu(Activity activity) : base(activity)
        {
            behind = new FrameLayout(activity) { Visibility = ViewStates.Gone };
            above = new FrameLayout(activity);
            AddView(above, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            AddView(behind, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }

        public event EventHandler Opened;

        public MenuMode Mode { get; set; }
        public TouchMode TouchModeAbove { get; set; }
        public int BehindWidthRes { get; set; }
        public int ShadowWidthRes { get; set; }

        public bool IsMenuShowing
        {
            get { return behind.Visibility == ViewStates.Visible; }
        }

        internal void SetMenu(View menu, ViewGroup.LayoutParams layoutParams)
        {
            behind.RemoveAllViews();
            behind.AddView(menu, layoutParams);
        }

        // Takes the window's content: it is shown above, with the menu behind it.
        internal void AttachToActivity(Activity activity)
        {
            var decor = (ViewGroup)activity.Window.DecorView;
            var content = decor.GetChildAt(0);
            decor.RemoveView(content);
            above.AddView(content);
            decor.AddView(this, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }

        public void ShowMenu()
        {
            if (IsMenuShowing)
            {
                return;
            }
            behind.Visibility = ViewStates.Visible;
            Opened?.Invoke(this, EventArgs.Empty);
        }

        public void ShowContent()
        {
            behind.Visibility = ViewStates.Gone;
        }

        public void Toggle()
        {
            if (IsMenuShowing)
            {
                ShowContent();
            }
            else
            {
                ShowMenu();
            }
        }
    }
}

namespace SlidingMenuSharp.App
{
    public interface ISlidingActivity
    {
        void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams);
        void SetBehindContentView(View view);
        void SetBehindContentView(int layoutResId);
        SlidingMenu SlidingMenu { get; }
        void Toggle();
        void ShowContent();
        void ShowMenu();
        void ShowSecondaryMenu();
        void SetSlidingActionBarEnabled(bool enabled);
    }

    public class SlidingActivityHelper
    {
        const string OpenKey = "SlidingActivityHelper.open";

        readonly Activity activity;

        public SlidingActivityHelper(Activity activity)
        {
            this.activity = activity;
        }

        public SlidingMenu SlidingMenu { get; private set; }

        // The window slides with the menu (this device draws no action bar, so both ways look the same).
        public bool SlidingActionBarEnabled { get; set; } = true;

        public void OnCreate(Bundle savedInstanceState)
        {
            SlidingMenu = new SlidingMenu(activity);
        }

        public void OnPostCreate(Bundle savedInstanceState)
        {
            SlidingMenu.AttachToActivity(activity);
            if (savedInstanceState != null && savedInstanceState.GetBoolean(OpenKey))
            {
                SlidingMenu.ShowMenu();
            }
        }

        public void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean(OpenKey, SlidingMenu.IsMenuShowing);
        }

        // The content above is whatever the window shows when the menu attaches (OnPostCreate).
        public void RegisterAboveContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
        }

        public void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
            SlidingMenu.SetMenu(view, layoutParams);
        }

        public View FindViewById(int id)
        {
            return SlidingMenu?.FindViewById(id);
        }

        public void Toggle()
        {
            SlidingMenu.Toggle();
        }

        public void ShowContent()
        {
            SlidingMenu.ShowContent();
        }

        public void ShowMenu()
        {
            SlidingMenu.ShowMenu();
        }

        // The app gives no secondary (right) menu: there is nothing to show.
        public void ShowSecondaryMenu()
        {
        }

        // The back key closes the menu when it shows.
        public bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && SlidingMenu.IsMenuShowing)
            {
                ShowContent();
                return true;
            }
            return false;
        }
    }

    public class SlidingFragmentActivity : AndroidX.Fragment.App.FragmentActivity, ISlidingActivity
    {
        readonly SlidingActivityHelper helper;

        public SlidingFragmentActivity()
        {
            helper = new SlidingActivityHelper(this);
        }

        public SlidingMenu SlidingMenu
        {
            get { return helper.SlidingMenu; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            helper.OnCreate(savedInstanceState);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            helper.OnPostCreate(savedInstanceState);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            helper.OnSaveInstanceState(outState);
        }

        public override View FindViewById(int id)
        {
            return base.FindViewById(id) ?? helper.FindViewById(id);
        }

        public override void SetContentView(int layoutResID)
        {
            SetContentView(LayoutInflater.Inflate(layoutResID, null));
        }

        public override void SetContentView(View view)
        {
            SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            base.SetContentView(view, @params);
            helper.RegisterAboveContentView(view, @params);
        }

        public void SetBehindContentView(int layoutResId)
        {
            SetBehindContentView(LayoutInflater.Inflate(layoutResId, null));
        }

        public void SetBehindContentView(View view)
        {
            SetBehindContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
            helper.SetBehindContentView(view, layoutParams);
        }

        public void Toggle()
        {
            helper.Toggle();
        }

        public void ShowContent()
        {
            helper.ShowContent();
        }

        public void ShowMenu()
        {
            helper.ShowMenu();
        }

        public void ShowSecondaryMenu()
        {
            helper.ShowSecondaryMenu();
        }

        public void SetSlidingActionBarEnabled(bool enabled)
        {
            helper.SlidingActionBarEnabled = enabled;
        }

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            return helper.OnKeyUp(keyCode, e) || base.OnKeyUp(keyCode, e);
        }
    }
}
