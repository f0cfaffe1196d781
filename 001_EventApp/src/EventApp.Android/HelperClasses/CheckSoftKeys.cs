using System;
using Android.App;
using Android.Util;
using Xamarin.Forms;
using RenleDex.Forms.Interfaces;
using Android.Views;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace EventApp.HelperClasses
{
	/// <summary>
	/// Get info whether phone has capacitive buttons or not.
	/// </summary>
	public class CheckSoftKeys : ICheckSoftKeys
	{
		/// <summary>
		/// Checks, if the device has software navigation keys
		/// </summary>
		/// <returns><c>true</c>, if the device has software keys, <c>false</c> otherwise.</returns>
		public bool HasSoftKeys()
		{
			bool hasSoftwareKeys = true;
			Activity activity = (Activity)Forms.Context;

			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
			{
				var d = activity.WindowManager.DefaultDisplay;

				DisplayMetrics realDisplayMetrics = new DisplayMetrics();
				d.GetRealMetrics(realDisplayMetrics);

				int realHeight = realDisplayMetrics.HeightPixels;
				int realWidth = realDisplayMetrics.WidthPixels;

				DisplayMetrics displayMetrics = new DisplayMetrics();
				d.GetMetrics(displayMetrics);

				int displayHeight = displayMetrics.HeightPixels;
				int displayWidth = displayMetrics.WidthPixels;

				hasSoftwareKeys = (realWidth - displayWidth) > 0 ||
					(realHeight - displayHeight) > 0;
			}
			else
			{
				bool hasMenuKey = ViewConfiguration.Get(activity).HasPermanentMenuKey;
				bool hasBackKey = KeyCharacterMap.DeviceHasKey(Keycode.Back);

				hasSoftwareKeys = (!hasBackKey && !hasMenuKey);
			}

			return hasSoftwareKeys;
		}

		/// <summary>
		/// Get total navigation bar height
		/// </summary>
		/// <returns>Navigation bar height in dp</returns>
		public float CalculateNavigationBarHeight()
		{
			// This won't work if 'android:windowTranslucentNavigation' is enabled
			Resources resources = ((Activity)Forms.Context).Resources;
			int resourceId = resources.GetIdentifier("navigation_bar_height", "dimen", "android");
			if (resourceId > 0)
			{
				int height = (int)(resources.GetDimensionPixelSize(resourceId) / Android.Content.Res.Resources.System.DisplayMetrics.Density);
				return height;
			}
			return 0F;
		}

		/// <summary>
		/// Gets the size of the navigation bar.
		/// </summary>
		/// <returns>The navigation bar size.</returns>
		/// <param name="context">Context.</param>
		public static Android.Graphics.Point getNavigationBarSize(Context context)
		{
			Android.Graphics.Point appUsableSize = getAppUsableScreenSize(context);
			Android.Graphics.Point realScreenSize = getRealScreenSize(context);

			// navigation bar on the right
			if (appUsableSize.X < realScreenSize.X)
			{
				return new Android.Graphics.Point(realScreenSize.X - appUsableSize.X, appUsableSize.Y);
			}

			// navigation bar at the bottom
			if (appUsableSize.Y < realScreenSize.Y)
			{
				return new Android.Graphics.Point(appUsableSize.X, realScreenSize.Y - appUsableSize.Y);
			}

			// navigation bar is not present
			return new Android.Graphics.Point();
		}

		/// <summary>
		/// Gets the app usable size of the screen.
		/// </summary>
		/// <returns>The app usable screen size.</returns>
		/// <param name="context">Context.</param>
		public static Android.Graphics.Point getAppUsableScreenSize(Context context)
		{
			var windowManager = context.GetSystemService("window").JavaCast<IWindowManager>();
			Android.Views.Display display = windowManager.DefaultDisplay;
			Android.Graphics.Point size = new Android.Graphics.Point();
			display.GetSize(size);
			return size;
		}

		/// <summary>
		/// Gets the real size of the screen.
		/// </summary>
		/// <returns>The real screen size.</returns>
		/// <param name="context">Context.</param>
		public static Android.Graphics.Point getRealScreenSize(Context context)
		{
			var windowManager = context.GetSystemService("window").JavaCast<IWindowManager>();
			Android.Views.Display display = windowManager.DefaultDisplay;
			Android.Graphics.Point size = new Android.Graphics.Point();

			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
			{
				display.GetRealSize(size);
			}
			else if (Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
			{
				try
				{
					size.X = (int)typeof(Android.Views.Display).GetMethod("getRawWidth").Invoke(display, null);
					size.Y = (int)typeof(Android.Views.Display).GetMethod("getRawHeight").Invoke(display, null);
				}
				catch (Exception)
				{
				}
			}

			return size;
		}
	}
}
