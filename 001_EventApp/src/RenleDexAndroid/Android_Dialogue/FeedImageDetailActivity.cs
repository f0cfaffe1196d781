/*
 * Shows one feed image full screen under a themed top bar and lets the user open it in an external
 * viewer, download it, or share its link. OnCreate first reads the current app's token and event
 * id from secure storage, then takes the image URLs and title from the launching Intent, styles
 * the views and wires the click handlers. Downloading needs write-storage permission. When that
 * permission is missing, the request result comes back through OnRequestPermissionsResult, which
 * retries the same download. Every context this activity uses is wrapped by AttachBaseContext so
 * that the font scale stays under a device-specific cap.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Core.App;
using AndroidX.AppCompat.App;
using EventApp.HelperClasses;
using Square.Picasso;
using Android.Content.Res;

namespace EventApp
{
    [Activity(Label = "")]
	public class FeedImageDetailActivity : FragmentActivity
	{

		private RelativeLayout RelativeTopNav;
		private TextView lblMainHeaderTitle;
		private TextView txtBackArrow;
		private string AuthToken;
		private string GlobleEventId;
		private string ThumbUrl;
		private string OriginalUrl;
		private string ImageTitle;
		private string ImageOrientation;
		private ImageView GalleryImage;
		private TextView txtDwnIcon;
		private TextView txtShareIcon;
		/// <summary>
		/// Both fields are static, so they are shared by all instances. They are reassigned each
		/// time OnCreate runs.
		/// </summary>
		public static Java.IO.File _dir { get; set; }
		public static Java.IO.File _file1;
		private string ImageFileName;

		/// <summary>
		/// The request code passed to RequestPermissions. OnRequestPermissionsResult matches on it
		/// to tell this storage request apart from others.
		/// </summary>
		const int STORAGE_REQUEST = 2;


		protected override async void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.activity_feed_image_detail);
			Util.StatusBarColor(this);
			ImageGalleryActivity.isBackFromDetails = true;
			// The secure-storage keys are formatted per app id, so the id has to be fetched before
			// the token and event id can be read.
			int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
			AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
			GlobleEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
			ThumbUrl = Intent.GetStringExtra("ThumbUrl");
			OriginalUrl = Intent.GetStringExtra("OriginalUrl");
			ImageTitle = Intent.GetStringExtra("ImageTitle");
			ImageOrientation = Intent.GetStringExtra("ImageOrientation");

			txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackIcon);
			lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
			RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
			GalleryImage = FindViewById<ImageView>(Resource.Id.GalleryImage);
			txtDwnIcon = FindViewById<TextView>(Resource.Id.txtDwnIcon);
			txtShareIcon = FindViewById<TextView>(Resource.Id.txtShareIcon);



			lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
			txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
			lblMainHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
			RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
			txtDwnIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
			txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);

			// With no original URL, a bundled drawable is shown instead and no tap-to-open handler
			// is attached.
			if (string.IsNullOrEmpty(OriginalUrl))
			{
				GalleryImage.SetImageResource(Resource.Drawable.thumbnail7);
			}
			else
			{
				// Picasso loads the URL-decoded address. The viewer intent below and the share
				// handler use OriginalUrl exactly as received.
				MyApp.picassoWithCache.Load(System.Net.WebUtility.UrlDecode(OriginalUrl)).Placeholder(Resource.Drawable.meetlogo)
			  .Into(GalleryImage);

				GalleryImage.Click += delegate

				{

					Intent intent = new Intent(Intent.ActionView);
					Android.Net.Uri uri = Android.Net.Uri.Parse(OriginalUrl);
					intent.SetDataAndType(uri, "image/*");
					StartActivity(intent);

				};
			}


			// These escapes are glyphs rendered through the FontAwesome typeface set on these
			// views above.
			txtBackArrow.Text = "\uF104";
			txtDwnIcon.Text = "\uF019";
			txtShareIcon.Text = "\uF045";


			Random random = new Random();
			
			// Next(1, 99999) excludes the upper bound, so the value lies in 1..99998. For example,
			// 4321 yields "Img4321.jpg".
			int randomNumber = random.Next(1, 99999);
			ImageFileName = "Img" + randomNumber.ToString() + ".jpg";

			lblMainHeaderTitle.Text = ImageTitle;
			txtBackArrow.Click += delegate

			{
				OnBackPressed();

			};

			// This call must come first because it assigns _dir. The File on the next line is then
			// built inside that directory.
			string stringPath = GetEventAppDirectory() + ImageFileName;
			_file1 = new Java.IO.File(_dir, ImageFileName);

			txtDwnIcon.Click += delegate
			{

				// If permission is already granted, the download starts at once. Otherwise the
				// permission is requested, with an explanatory toast first when Android says a
				// rationale should be shown. The outcome arrives in OnRequestPermissionsResult.
				if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
				{
					Util.DownloadPhotos(this, OriginalUrl);

				}
				else if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
				{
					Toast.MakeText(this, this.Resources.GetString(Resource.String.storage_permission_error_message), ToastLength.Long).Show();
					ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, STORAGE_REQUEST);
				}
				else
				{
					ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, STORAGE_REQUEST);
				}
			};

			txtShareIcon.Click += delegate
			{

				Intent sharingIntent = new Intent();
				sharingIntent.SetAction(Intent.ActionSend);
				// Only the link is shared, as plain text, not the image bytes.
				sharingIntent.PutExtra(Intent.ExtraText, OriginalUrl);
				sharingIntent.SetType("text/plain");
				StartActivity(sharingIntent);

			};

		}

		/// <summary>
		/// Only one permission is requested, so only grantResults[0] is checked. An empty array,
		/// which happens when the request is cancelled, is treated the same as a denial.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			switch (requestCode)
			{
				case STORAGE_REQUEST:
					// Received permission result for storage permission.
					if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
					{
						Util.DownloadPhotos(this, OriginalUrl);
					}
					else
					{
						//Permission request was denied.
						Toast.MakeText(this, this.Resources.GetString(Resource.String.storage_permission_denied), ToastLength.Short).Show();
					}
					break;
				default:
					// Permission request result is not for our permission request.
					base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
					break;
			}
		}

		public override void OnBackPressed()
		{
			Finish();
			// The animation is set right after Finish so that it applies to this activity's exit.
			OverridePendingTransition(Resource.Animation.slide_in_down, Resource.Animation.slide_out_down);

		}

		string GetEventAppDirectory()
		{
			try
			{
				// The folder sits inside the shared public Pictures directory, and Mkdirs creates
				// any missing parents. Any exception is reported in a toast instead of being
				// thrown.
				_dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "RenleDex/");
				if (!_dir.Exists())
				{

					_dir.Mkdirs();
				}
			}
			catch (Exception ex)
			{
				Toast.MakeText(this, "Create Directory Error " + ex.Message, ToastLength.Short).Show();
			}


			// The trailing slash lets callers append a file name directly. If _dir is still null,
			// the result is just "/".
			return _dir?.ToString() + "/";
		}

		protected override void AttachBaseContext(Context @base)
		{
			// The wrapped context is installed before any resources are read, so the capped font
			// scale applies to every layout this activity inflates.
			base.AttachBaseContext(useCustomConfig(@base));
		}

		private Context useCustomConfig(Context context)
		{

			var displayMetrics = context.Resources.DisplayMetrics;

			// Tablets and phones use separate caps. When the system font scale exceeds the cap, a
			// fresh Configuration carrying only the capped FontScale is applied.
			if (Util.IsTablet(context, displayMetrics))
			{
				if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
				{
					var config = new Configuration();
					config.FontScale = Util.TabFontScaleFactor;
					return context.CreateConfigurationContext(config);
				}

			}
			else
			{
				if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
				{
					var config = new Configuration();
					config.FontScale = Util.MobileThresholdScaleFactor;
					return context.CreateConfigurationContext(config);
				}
			}

			// At or below the cap, the context's own configuration is reused unchanged.
			return context.CreateConfigurationContext(context.Resources.Configuration);
		}
	}
}
