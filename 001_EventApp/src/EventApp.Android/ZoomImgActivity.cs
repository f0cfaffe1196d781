/*
 * Shows one image, named by URL in the launching intent, in a full-screen zoomable view. OnCreate
 * first checks for a connected network. If there is one, it shows a loading dialog and then, on
 * the UI thread, loads the image through the cached Picasso instance (or a placeholder when there
 * is no URL), sets zoom and scrollbars, and picks landscape or portrait from the width and height
 * fields. With no connection, or on an exception, it only shows a short toast.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.PM;
using Newtonsoft.Json;
using Android.Content;
using Android.Net;
using Square.Picasso;
using EventApp.CustomAndHud;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public partial class ZoomImgActivity : Activity
    {
        /// <summary>
        /// The zoomable view is created in OnCreate and then becomes the whole content view.
        /// </summary>
        TouchImageView img;
        string ImageUrl;
        /// <summary>
        /// Both stay 0 until ReadImageSize runs, and the orientation choice compares them.
        /// </summary>
        int ImgHeight = 0;
        int ImgWidth = 0;
        protected override async  void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Util.StatusBarColor(this);
            RequestWindowFeature(WindowFeatures.NoTitle);
            try
            {
                // This is null or empty when the extra is missing, and that case falls back to the
                // placeholder drawable.
                ImageUrl = Intent.GetStringExtra("ImageUrl");
                img = new TouchImageView(this);
                // ActiveNetworkInfo is null when no network is active, hence the null check before
                // IsConnected.
                var networkinfo = ((ConnectivityManager)this.GetSystemService(ConnectivityService)).ActiveNetworkInfo;
                if (null != networkinfo && networkinfo.IsConnected)
                {
                    CustomAndHudDialog.Shared.Show(this, this.Resources.GetString(Resource.String.s_339), -1, CustomAndHudDialog.MaskType.Black, null, null, true);

                    await  Task.Run(() => {
                        // View changes must run on the UI thread, so the task posts all of them
                        // back through RunOnUiThread.
                        RunOnUiThread(() => {
                            GC.Collect();
                            if (!string.IsNullOrEmpty(ImageUrl))
                            {
                                MyApp.picassoWithCache.Load(ImageUrl).Placeholder(Resource.Drawable.event_placeholder3x2).Into(img);
                            }
                            else
                            {
                                img.SetImageResource(Resource.Drawable.event_placeholder3x2);
                            }
                            img.SetMaxZoom(4);
                            img.VerticalScrollBarEnabled = true;
                            img.HorizontalScrollBarEnabled = true;
                            SetContentView(img);
                            ReadImageSize(ImageUrl);
                            // Only strictly wider images go landscape. Equal sizes, such as both
                            // still 0, give 0 > 0 false and portrait.
                            if (ImgWidth > ImgHeight)
                            {
                                RequestedOrientation = ScreenOrientation.Landscape;
                            }
                            else
                            {
                                RequestedOrientation = ScreenOrientation.Portrait;
                            }
                        });

                        // This runs on the background task once RunOnUiThread has queued the UI
                        // work.
                        CustomAndHudDialog.Shared.Dismiss();

                    });
                    return;
                    
                }
                else
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.nointernetconnection), ToastLength.Short).Show();
                }
            }
            catch(Exception e)
            {
                // Any exception during setup is shown as a toast with its message.
                Toast.MakeText(this, e.Message, ToastLength.Short).Show();
            }
        }

        
    }
}
