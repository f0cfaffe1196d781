/*
 * A clickable text span that chooses an action from its URL. A mailto link opens an email
 * composer, a tel link opens the dialer, and a link ending in ".pdf" opens an external PDF viewer
 * if the network is connected. Any other link opens the in-app WebviewActivity. After the branch
 * runs, the context is cast to Activity to apply a slide transition. Any exception that escapes is
 * shown as a toast with its message.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Text.Style;
using Android.Views;

namespace EventApp.HelperClasses
{
    public class UrlsLinkSpan : URLSpan
    {
        /// <summary>
        /// Must be an Activity. Otherwise the cast for the transition throws, and the outer catch
        /// shows a toast even though the target screen may already have started.
        /// </summary>
        Context _context;
        public UrlsLinkSpan(Context context, string url) : base(url)
        {
            _context = context;
        }

        public override void OnClick(View view)
        {
            try
            {
                var que = URL;
                if (que.StartsWith("mailto:"))
                {
                    que = que.Remove(0, 7);
                    Intent intent = new Intent(Intent.ActionSendto);
                    intent.SetType("message/rfc822");
                    intent.PutExtra(Intent.ExtraEmail, que);
                    intent.SetData(Android.Net.Uri.Parse("mailto:" + que));
                    // NewTask lets the intent start from a context that is not an Activity.
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.FromBackground);
                    // If no email app is installed, the exception is caught here with no toast,
                    // and the transition below still runs.
                    try
                    {
                        _context.StartActivity(intent);
                    }
                    catch (ActivityNotFoundException ex)
                    {

                    }
                }
                else if (que.StartsWith("tel:"))
                {
                    // Removes the 4-character "tel:" prefix and then adds it back for the URI.
                    // ActionDial opens the dialer with the number filled in and does not place the
                    // call.
                    que = que.Remove(0, 4);
                    var uri = Android.Net.Uri.Parse("tel:" + que);
                    var intent = new Intent(Intent.ActionDial, uri);
                    _context.StartActivity(intent);
                }
                else if (URL.EndsWith(".pdf"))
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)_context.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    // A PDF is only opened when there is an active, connected network. Otherwise
                    // the user sees the poor-connection message.
                    if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                    {
                        try
                        {
                            Intent intentUrl = new Intent(Intent.ActionView);
                            intentUrl.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.ClearTop);
                            intentUrl.SetDataAndType(Android.Net.Uri.Parse(URL), "application/pdf");
                            _context.StartActivity(intentUrl);
                        }
                        catch (System.Exception ex)
                        {
                            // Any failure to start the viewer, not only a missing app, is reported
                            // as no PDF viewer.
                            Android.Widget.Toast.MakeText(_context, "No PDF Viewer installed in phone", Android.Widget.ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(_context, _context.Resources.GetString(Resource.String.poor_network_connection), Android.Widget.ToastLength.Short).Show();
                    }
                }
                else
                {
                    var intent = new Intent(_context, typeof(WebviewActivity));
                    var activity = Xamarin.Forms.Platform.Android.ContextExtensions.GetActivity(_context);
                    // The name of the calling activity's class is passed as "activityName" so the
                    // web view knows which screen opened it.
                    var activityname = activity.Class.SimpleName;
                    intent.PutExtra("textUrl", URL);
                    intent.PutExtra("activityName", activityname);
                    _context.StartActivity(intent);
                }
                ((Activity)_context).OverridePendingTransition(Resource.Animation.slide_from_right_new, Resource.Animation.slide_to_left_new);
            }
            catch (System.Exception ex)
            {
                Android.Widget.Toast.MakeText(_context, ex.Message, Android.Widget.ToastLength.Short).Show();
            }
        }
    }
}
