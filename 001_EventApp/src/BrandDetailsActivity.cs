/*
 * Shows one brand item, looked up in the local database by an id from the launching intent, with
 * its title, an optional description and an icon picked from the item's type. Font size is capped
 * twice. AttachBaseContext wraps the context through useCustomConfig before OnCreate runs, and
 * OnCreate calls SetTabletFontScaling before inflating the layout so the inflated text uses the
 * adjusted scale. Any exception while loading or binding is shown as a short toast, and the screen
 * stays partly filled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EventApp.Models;

using ResourcesApp = Android.Content.Res;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BrandDetailsActivity : Activity
    {
        TextView txtBackIcon, txtHeading, txtDialogTitle, txtDialogIcon, txtDescription;
        LinearLayout LytDescription;
        RelativeLayout RelativeTopNav;
        Brand listItems;
        int BrandId;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

			// Must come before SetContentView, because Android rejects window feature requests
			// once content has been set.
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetTabletFontScaling();
			SetContentView (Resource.Layout.BrandDetailsLayout);
			Util.StatusBarColor (this);
			try{
				// The id arrives as a string extra. Convert.ToInt32 turns a missing (null) extra
				// into 0, and a non-numeric one throws a FormatException that the catch below
				// reports.
				BrandId = Convert.ToInt32 (this.Intent.GetStringExtra ("BrandId"));
				listItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);

				txtBackIcon = this.FindViewById<TextView> (Resource.Id.txtBackIcon);
				txtHeading = this.FindViewById<TextView> (Resource.Id.txtEvents);
				txtDialogTitle = this.FindViewById<TextView> (Resource.Id.txtDialogTitle);
				txtDialogIcon = this.FindViewById<TextView> (Resource.Id.txtDialogIcon);
				txtDescription = this.FindViewById<TextView> (Resource.Id.txtDescription);
				LytDescription = this.FindViewById<LinearLayout> (Resource.Id.lytDescription);
				RelativeTopNav = this.FindViewById<RelativeLayout> (Resource.Id.RelativeTopNav);
				// Icon-font glyph; it only renders as an icon because the typeface set further
				// down replaces the default one.
				txtBackIcon.Text = "\uf104";
				txtDialogTitle.Text = listItems.Title;
				txtDescription.Text = listItems.Description;

				// The types share glyphs in pairs. A type not listed here keeps whatever text the
				// layout gives the icon view.
				if (listItems.BrandTypeName == "TextAction") {
					txtDialogIcon.Text = "\uf0e6";
				}else if(listItems.BrandTypeName == "TextMultipleAnswersOption"){
					txtDialogIcon.Text = "\uf0e6";
				}else if(listItems.BrandTypeName == "ChoiceAction"){
					txtDialogIcon.Text = "\uf080";
				}else if(listItems.BrandTypeName == "MultipleChoiceAction"){
					txtDialogIcon.Text = "\uf080";
				}else if(listItems.BrandTypeName == "NoAction"){
					txtDialogIcon.Text = "\uf05a";
				}
				// Gone, unlike Invisible, also frees the space the empty description block would
				// take.
				if (string.IsNullOrEmpty (listItems.Description)) {
					LytDescription.Visibility = ViewStates.Gone;
				} else {
					LytDescription.Visibility = ViewStates.Visible;
				}
				txtHeading.SetTypeface (FontFactory.GetFontBold (this), TypefaceStyle.Normal);
				txtBackIcon.SetTypeface (FontFactory.GetFontAwesome (this), TypefaceStyle.Normal);
				txtDialogIcon.SetTypeface (FontFactory.GetFontAwesome (this), TypefaceStyle.Normal);
				txtDialogTitle.SetTypeface (FontFactory.GetFontMedium (this), TypefaceStyle.Normal);
				txtDescription.SetTypeface (FontFactory.GetFontRegular (this), TypefaceStyle.Normal);

				// The colour strings are parsed at runtime, so a malformed value throws and is
				// reported by the toast.
				RelativeTopNav.SetBackgroundColor (Android.Graphics.Color.ParseColor (Utils.topNavBackgroundColor));
				txtBackIcon.SetTextColor (Android.Graphics.Color.ParseColor (Utils.topNavForegroundColor));
				txtHeading.SetTextColor (Android.Graphics.Color.ParseColor (Utils.topNavForegroundColor));

				txtBackIcon.Click+= (sender, e) => {
					OnBackPressed();
				};

			}catch(Exception ex){
				Toast.MakeText (this, ex.Message, ToastLength.Short).Show ();
			}
        }
		void SetTabletFontScaling()
		{
			var overrideConfiguration = Resources.Configuration;
			var fontScale = Resources.Configuration.FontScale;
			// Applies only below API 24, on tablets whose scale exceeds 1.5. Example: scale 2.0
			// and density 2.0 give FontScale 1.5 and ScaledDensity 1.5 × 2.0 = 3.0, the factor
			// that sp-sized text is multiplied by.
			if ((int) Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5)
			{
				overrideConfiguration.FontScale = 1.5f; // Max scale for the font
				var metrics = Resources.DisplayMetrics;
				var wm = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				wm.DefaultDisplay.GetMetrics(metrics);
				metrics.ScaledDensity = overrideConfiguration.FontScale * metrics.Density;
				BaseContext.Resources.UpdateConfiguration(overrideConfiguration, metrics);
			}
		}
		protected override void AttachBaseContext(Context @base)
		{
			base.AttachBaseContext(useCustomConfig(@base));
		}

		/// <summary>
		/// Returns a context with a capped font scale: Util.TabFontScaleFactor on tablets,
		/// Util.MobileThresholdScaleFactor elsewhere. A scale above the cap is replaced by exactly
		/// the cap in a fresh Configuration. A scale at or below it is kept by building the context
		/// from the current configuration.
		/// </summary>
		Context useCustomConfig(Context context)
		{
			Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
			if (Util.IsTablet(context, metrics))
			{
				if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
				{
					ResourcesApp::Configuration conf = new ResourcesApp::Configuration();
					conf.FontScale = (Util.TabFontScaleFactor);
					return context.CreateConfigurationContext(conf);
				}
			}
			else
			{
				if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
				{
					ResourcesApp::Configuration conf = new ResourcesApp::Configuration();
					conf.FontScale = (Util.MobileThresholdScaleFactor);
					return context.CreateConfigurationContext(conf);
				}
			}
			return context.CreateConfigurationContext(context.Resources.Configuration);
		}
		public override void OnBackPressed()
		{
			// OverridePendingTransition has to follow Finish directly so the slide pair replaces
			// the default closing animation.
			this.Finish ();
			OverridePendingTransition (Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }
    }
}
