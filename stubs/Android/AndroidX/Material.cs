// Stand-in for Google's Material library, Google.Android.Material (not served by NuGet here): the app bar, the bottom
// sheet dialog (a dialog on this device) and tabs that follow a ViewPager (each tab a clickable TextView).
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context)
        {
        }

        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetExpanded(bool expanded) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : global::Android.App.Dialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }

        public BottomSheetDialog(Context context, int theme) : base(context)
        {
        }
    }

    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog(Activity);
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : LinearLayout
    {
        AndroidX.ViewPager.Widget.ViewPager pager;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            pager = viewPager;
            RemoveAllViews();
            var adapter = viewPager?.Adapter;
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                int position = i;
                var tab = new TextView(Context) { Text = adapter.GetPageTitle(i), Clickable = true };
                tab.Click += (s, e) => pager.CurrentItem = position;
                AddView(tab);
            }
        }
    }
}
