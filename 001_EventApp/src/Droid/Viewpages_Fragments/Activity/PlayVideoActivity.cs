/*
 * Plays a video in a VideoView with a media controller, taking the URL from the "VideoUrl" extra
 * of the launching intent and showing it under a top bar coloured from Utils settings. Font scale
 * is limited twice. AttachBaseContext caps it by device type before the activity uses its
 * resources. OnCreate then clamps it to 1.5 on tablets below API 24 before the layout is inflated.
 * The video view starts transparent and becomes visible after a 500 ms delay. The back icon and
 * the back button both finish the activity with a slide-out animation.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EventApp
{
    /// <summary>
    /// The attribute fixes portrait, but OnCreate switches to Sensor orientation;
    /// ConfigurationChanges stops rotation from recreating the activity, so OnCreate does not run
    /// again.
    /// </summary>
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PlayVideoActivity : Activity
    {
        VideoView videoView;
        public static MediaController mediaController;
        TextView txtBackIcon, ProgramTitle;
        RelativeLayout RelativeTopNav;
        string VideoUrl;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must come before SetContentView; scaling is also applied first so that inflated text
            // uses the clamped scale.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.VideoPlayer);
			Util.StatusBarColor(this);
            // Any exception during setup, such as an unparsable colour string, is shown as a short
            // toast, and the activity stays open.
            try
            {
				RequestedOrientation = Android.Content.PM.ScreenOrientation.Sensor;
				VideoUrl = Intent.GetStringExtra("VideoUrl");

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                ProgramTitle = FindViewById<TextView>(Resource.Id.ProgramTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                videoView = FindViewById<VideoView>(Resource.Id.videoView);

                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                ProgramTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                ProgramTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.Text = "\uf104";

                // The controller and the view are linked both ways: the view drives the
                // controller, and the controller is given the view as its player and anchor.
                MediaController mediaController = new MyMediaController(this, true);
                videoView.SetMediaController(mediaController);
                Android.Net.Uri uri = Android.Net.Uri.Parse(VideoUrl);
                videoView.SetVideoURI(uri);
                mediaController.SetMediaPlayer(videoView);
                mediaController.SetAnchorView(videoView);
                mediaController.SetFitsSystemWindows(true);

                // A frame taken from the same URL is set as the view's background.
                Bitmap bitmap = ThumbnailUtils.CreateVideoThumbnail(VideoUrl, ThumbnailKind.FullScreenKind);
                videoView.Background = new BitmapDrawable(bitmap);

                // The view's surface is placed above the window and hidden with alpha 0, then
                // shown by a callback 500 ms later on the UI thread.
                videoView.SetZOrderOnTop(true);
                videoView.SetFitsSystemWindows(true);
                videoView.Visibility = ViewStates.Visible;
                videoView.Alpha = 0;
                Handler handler = new Handler();
                handler.PostDelayed(() =>
                {
                    RunOnUiThread(() =>
                    {
                        videoView.Alpha = 1;
                    });
                }, 500);
                // Controls are shown as soon as playback is prepared, without the user tapping the
                // view.
                videoView.Prepared += (object sender, EventArgs e) => { mediaController.Show(); };
                txtBackIcon.Click += (sender, e) => { OnBackPressed(); };
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
		}

		/// <summary>
		/// Applies only on tablets below API 24 when the system scale is above 1.5. For example, a
		/// scale of 2.0 becomes 1.5, and with a density of 2 the scaled density becomes 3.
		/// </summary>
		void SetTabletFontScaling()
		{
			Android.Content.Res.Configuration config = Resources.Configuration;
			float systemFontScale = Resources.Configuration.FontScale;

			if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this))
			{
				if (systemFontScale > 1.5)
				{
					config.FontScale = 1.5f;
					DisplayMetrics metrics = Resources.DisplayMetrics;
					IWindowManager windowManager = GetSystemService(WindowService).JavaCast<IWindowManager>();
					windowManager.DefaultDisplay.GetMetrics(metrics);
					metrics.ScaledDensity = config.FontScale * metrics.Density;
					BaseContext.Resources.UpdateConfiguration(config, metrics);
				}
			}
		}

		public override void OnBackPressed()
        {
            Finish();
            // The activity being revealed holds still while this one slides out toward the bottom.
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.abc_slide_out_bottom);
        }

		protected override void AttachBaseContext(Context @base) =>
			base.AttachBaseContext(useCustomConfig(@base));

		/// <summary>
		/// For tablets the scale is capped at Util.TabFontScaleFactor and for other devices at
		/// Util.MobileThresholdScaleFactor. The override sets only FontScale; if the scale is
		/// within the cap, a context with the current configuration is returned.
		/// </summary>
		Context useCustomConfig(Context context)
		{
			DisplayMetrics metrics = context.Resources.DisplayMetrics;
			if (Util.IsTablet(context, metrics))
			{
				if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
				{
					Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
					configuration.FontScale = Util.TabFontScaleFactor;
					return context.CreateConfigurationContext(configuration);
				}
			}
			else
			{
				if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
				{
					Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
					configuration.FontScale = Util.MobileThresholdScaleFactor;
					return context.CreateConfigurationContext(configuration);
				}
			}
			return context.CreateConfigurationContext(context.Resources.Configuration);
		}

		/// <summary>
		/// Passes useFastForward to the base controller; Hide only delegates to the base.
		/// </summary>
		public class MyMediaController : MediaController
        {
            public MyMediaController(Context context, bool useFastForward)
                : base(context, useFastForward)
            {
            }

            public override void Hide()
            {
                base.Hide();
            }
        }
    }
}
