/*
 * Shows one gallery image at full size with its title, using URLs and a title passed as intent
 * extras. When OriginalUrl is empty, the app logo is shown instead; otherwise the cached image
 * loader displays the decoded URL, and tapping the image opens it in an external viewer. The
 * download icon first checks the external-storage write permission. When the permission is missing
 * it requests it, and OnRequestPermissionsResult runs the download once the permission is granted.
 * The share icon sends the URL as text. ImageGalleryBase holds one image's URLs and title, and
 * GalleryAdapter binds a list of them to rows showing the thumbnail and title.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Net;
using EventApp.HelperClasses;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace EventApp
{
    /// <summary>
    /// Portrait-only detail screen for one gallery image.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ImageGalleryDetailActivity : AndroidX.Fragment.App.FragmentActivity
    {
        private RelativeLayout RelativeTopNav;
        private TextView lblMainHeaderTitle;
        private TextView txtBackArrow;
        string AuthToken;
        string GlobleEventId;
        string ThumbUrl;
        string OriginalUrl;
        string ImageTitle;
        /// <summary>
        /// Static, so the field is shared by every instance of this activity and points at the view
        /// of the most recently created one.
        /// </summary>
        static TextView ImgTitle;

        private ImageView GalleryImage;
        private TextView txtDwnIcon;
        private TextView txtShareIcon;
        /// <summary>
        /// Static, set by GetEventAppDirectory and shared by all instances.
        /// </summary>
        public static Java.IO.File _dir { get; set; }
        public static Java.IO.File _file1;
        private string ImageFileName;
        /// <summary>
        /// Request code used to match the storage permission result in OnRequestPermissionsResult.
        /// </summary>
        private const int STORAGE_REQUEST = 2;
        /// <summary>
        /// OnCreate is async void; everything after the secure-storage reads, including view setup,
        /// runs only once those awaits complete.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(Resource.Layout.ImageGallery);
            Util.StatusBarColor(this);
            // Sets a static flag on ImageGalleryActivity before anything else in this screen.
            ImageGalleryActivity.isBackFromDetails = true;

            {
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                GlobleEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            }
            ThumbUrl = Intent.GetStringExtra("ThumbUrl");
            OriginalUrl = Intent.GetStringExtra("OriginalUrl");
            ImageTitle = Intent.GetStringExtra("ImageTitle");
            txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
            lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblMainHeaderTitle);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            GalleryImage = FindViewById<ImageView>(Resource.Id.imgLogo);
            ImgTitle = FindViewById<TextView>(Resource.Id.ImageTitle);
            txtDwnIcon = FindViewById<TextView>(Resource.Id.txtDwnIcon);
            txtShareIcon = FindViewById<TextView>(Resource.Id.txtShareIcon);

            lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtBackArrow.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
            lblMainHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
            RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

            ImgTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
            txtDwnIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtShareIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            ImgTitle.Text = ImageTitle;
            GalleryImage.ContentDescription = ImageTitle;
            // Without an original URL the logo is shown and no tap handler is attached.
            if (string.IsNullOrEmpty(OriginalUrl))
            {
                GalleryImage.SetImageResource(Resource.Drawable.logo1024_2);
            }
            else
            {
                MyApp.picassoWithCache.Load(System.Net.WebUtility.UrlDecode(OriginalUrl)).Placeholder(Resource.Drawable.placeholder).Into(GalleryImage);
                GalleryImage.Click += (sender, e) =>
                {
                    Intent i = new Intent(Intent.ActionView);
                    // The viewer receives the raw OriginalUrl, while the image loader above uses
                    // the URL-decoded form.
                    Android.Net.Uri uri = Android.Net.Uri.Parse(OriginalUrl);
                    i.SetDataAndType(uri, "image/*");
                    StartActivity(i);
                };
            }

            txtBackArrow.Text = "\uf104";
            txtDwnIcon.Text = "\uf019";
            txtShareIcon.Text = "\uf045";
            // Random.Next excludes its upper bound, so the name is Img1.jpg to Img99998.jpg; for
            // example, 4521 gives Img4521.jpg.
            Random random = new Random();
            int Rn = random.Next(1, 99999);
            ImageFileName = "Img" + Rn.ToString() + ".jpg";
            lblMainHeaderTitle.Text = ImageTitle;
            txtBackArrow.Click += (sender, e) =>
            {
                OnBackPressed();
            };
            // GetEventAppDirectory assigns _dir, so this call must come before _dir is used for
            // _file1 on the next line.
            string fullFilePath = GetEventAppDirectory() + ImageFileName;
            _file1 = new Java.IO.File(_dir, ImageFileName);
            // With the permission granted, the image downloads at once; otherwise the permission
            // is requested, with an explanatory toast first when the system says a rationale
            // should be shown.
            txtDwnIcon.Click += (sender, e) =>
            {
                if (CheckCallingOrSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    Util.DownloadPhotos(this, OriginalUrl);
                else
                {
                    if (AndroidX.Core.App.ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
                    {
                        Toast.MakeText(this, this.Resources.GetString(Resource.String.strRequiredFileWritePermission), ToastLength.Long).Show();
                        AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage },
                                                                        STORAGE_REQUEST);
                    }
                    else
                    {
                        AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new String[] { Android.Manifest.Permission.WriteExternalStorage },
                                                                        STORAGE_REQUEST);
                    }
                }
            };

            // Sends the image URL as plain text directly, without a chooser.
            txtShareIcon.Click += (sender, e) =>
            {
                Intent sendIntent = new Intent();
                sendIntent.SetAction(Intent.ActionSend);
                sendIntent.PutExtra(Intent.ExtraText, OriginalUrl);
                sendIntent.SetType("text/plain");
                StartActivity(sendIntent);
            };
        }

        /// <summary>
        /// On API levels below 24, tablets with a font scale above 1.5 are clamped to 1.5, with
        /// ScaledDensity recomputed as 1.5 times Density.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration configuration = this.Resources.Configuration;
            float scale = this.Resources.Configuration.FontScale;
            int osVersion = (int)Android.OS.Build.VERSION.SdkInt;
            if (osVersion < 24 && Util.IsTablet(this) && scale > 1.5)
            {
                configuration.FontScale = 1.5f;
                var metrics = this.Resources.DisplayMetrics;
                GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }
        /// <summary>
        /// Only the first result is checked; an empty result array, as when the request is
        /// cancelled, counts as denied.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == STORAGE_REQUEST)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    Util.DownloadPhotos(this, OriginalUrl);
                }
                else
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.strPermissionDenied), ToastLength.Short).Show();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Closes with a slide-right transition instead of calling the base implementation.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.slide_right_enter, Resource.Animation.slide_right_exit);
        }
        /// <summary>
        /// Builds a subfolder of the public Pictures directory, creating it when missing, and
        /// returns its path with a trailing slash. If creation throws, a toast is shown and the
        /// path is still returned. If _dir was never assigned, the result is just "/".
        /// </summary>
        private string GetEventAppDirectory()
        {
            try
            {
                _dir = new Java.IO.File((Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures)), "RenleDex/");

                if (!_dir.Exists())
                {
                    _dir.Mkdirs();
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "Create Directory Error " + ex.Message, ToastLength.Short).Show();
            }
            return _dir?.ToString() + "/";
        }

        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }
        /// <summary>
        /// Returns a context whose font scale is capped at TabFontScaleFactor on tablets or
        /// MobileThresholdScaleFactor on phones; within the limit the current configuration is
        /// kept.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, metrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration
                    {
                        FontScale = Util.TabFontScaleFactor
                    };
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration
                    {
                        FontScale = Util.MobileThresholdScaleFactor
                    };
                    return context.CreateConfigurationContext(configuration);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }

    /// <summary>
    /// One gallery image: thumbnail URL, full-size URL and title, as passed to the detail screen.
    /// </summary>
    public class ImageGalleryBase
    {
        public string ThumbUrl { get; set; }
        public string OriginalUrl { get; set; }
        public string ImageTitle { get; set; }
    }

    /// <summary>
    /// Adapter over a fixed list of gallery images; the list is used as given, not copied.
    /// </summary>
    public class GalleryAdapter : BaseAdapter<ImageGalleryBase>
    {
        readonly List<ImageGalleryBase> items;
        readonly Activity context;

        public GalleryAdapter(Activity context, List<ImageGalleryBase> items) : base()
        {
            this.context = context;
            this.items = items;
        }
        /// <summary>
        /// The position doubles as the item id, so ids are not stable if the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override ImageGalleryBase this[int index]
        {
            get { return items[index]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        /// <summary>
        /// Reuses a recycled row when one is given, then shows the decoded thumbnail through the
        /// cached loader, or the logo when no thumbnail URL is set, along with the image title.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            // Rows use the notes-item layout and are inflated with no parent, so layout parameters
            // from the parent are not applied.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.my_notes_item, null);

            ImageView iplog = view.FindViewById<ImageView>(Resource.Id.iplog);
            TextView text = view.FindViewById<TextView>(Resource.Id.notesdate);
            if (string.IsNullOrEmpty(item.ThumbUrl))
            {
                iplog.SetImageResource(Resource.Drawable.logo1024_2);
            }

            else
            {
                MyApp.picassoWithCache.Load(System.Net.WebUtility.UrlDecode(item.ThumbUrl)).Placeholder(Resource.Drawable.placeholder).Into(iplog);

            }
            text.SetTypeface(FontFactory.GetFontMedium(context), TypefaceStyle.Normal);
            text.Text = item.ImageTitle;


            return view;
        }
    }
}
