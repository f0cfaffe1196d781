/*
 * Static Android helpers for the app's screens: screen-size and orientation checks, unit
 * conversion, status bar styling, month and time text, deep-link parsing, banner advertisements,
 * and turning HTML anchors or bare web addresses into clickable links. MakeUrlsClickable calls
 * GetPlaceholders, which swaps each anchor for a GUID marker to find where its text lands after
 * HTML rendering, and then puts a UrlsLinkSpan on both those anchors and the URLs that Linkify
 * detects. SetTextViewHTML does similar linking and uses MakeLinkClickable for each anchor span.
 * GenerateAdvertisement reads ads from the local SQL store, shows a random one, and on tap opens a
 * web view, earns gamification points and reports the click on background tasks. Several methods
 * catch exceptions and then only log them or ignore them, so on failure a view can be left
 * unchanged with no error raised.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Android.Webkit;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Java.Lang;
using AndroidX.Core.Content;
using Android.Text;
using Square.Picasso;
using System.Text.RegularExpressions;
using EventApp.Core.Gamification;
using EventApp.CustomView.RewardsToastMessages;
using RenleDex.Forms;
using Newtonsoft.Json;
using System.Text;
using Android.Text.Style;
using Uri = Android.Net.Uri;
using Android.Text.Util;
using Android.Content.Res;
using Android.Util;
using Android.Text.Method;
using Java.Util;
using Android.Views.Accessibility;
using EventApp.Models;
using Android.Net;
using EventApp.Core.HelperClasses;
using Newtonsoft.Json.Linq;
using RenleDex.Forms.Pages;
using RenleDex.Forms.PageModels;




namespace EventApp
{
    /// <summary>
    /// Stateless apart from its public static fields, which any caller can change and which are
    /// shared by the whole process.
    /// </summary>
    public static class Util
    {
          
        public static double FontScaleFactor = 1.09;
        public static float TabFontScaleFactor = 1.5f;
        public static float TabThresholdScaleFactor = 1.3f;
        public static float MobileThresholdScaleFactor = 1.4f;
        public static bool isSegmentUpdated = false;
        public static bool IsShowOkDialogOnScannerClose = false;
        public static bool IsComeFromPush = false;
        /// <summary>
        /// This is re-read on every access and not cached, so it gives whichever activity the
        /// current-activity plugin is tracking at that moment.
        /// </summary>
        public static Android.Content.Context currentContext => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;


        /// <summary>
        /// Only the large screen-size class gets sensor rotation. Xlarge, normal and small screens
        /// all get Portrait, even though IsTablet accepts both large and xlarge.
        /// </summary>
        public static Android.Content.PM.ScreenOrientation SetOrientation()
        {
            Android.Content.Context ctx = Android.App.Application.Context;
            if ((ctx.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) == Android.Content.Res.ScreenLayout.SizeLarge)
            {
                return Android.Content.PM.ScreenOrientation.Sensor;
            }
            else
            { 
                return Android.Content.PM.ScreenOrientation.Portrait;
            }
        }


        /// <summary>
        /// This method downloads the photo from URL in to new Album
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="uriString"></param>
        public static void DownloadPhotos(Activity activity, string uriString)
        {
            //if download manager available
            if (isDownloadManagerAvailable(activity.ApplicationContext))
            {

                // This drops the first 48 characters of the address. A string of exactly 48
                // characters gives an empty name, and a shorter one makes Substring throw.
                string fileName = uriString.Substring(48);
                DownloadManager.Request request = new DownloadManager.Request(Android.Net.Uri.Parse(uriString));
                request.SetDescription("RenleDex photo download");
                // The notification title and the saved file name are both built from the same
                // trimmed name with ".png" appended, whatever the real content type is.
                request.SetTitle(fileName + ".png");
                //check android version and have different process
                if ((int)Build.VERSION.SdkInt >= 11)
                {
                    // Media scanning and the completion notification are only requested on API
                    // level 11 and above.
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(Android.App.DownloadVisibility.VisibleNotifyCompleted);
                }
                // The file goes into the public Downloads folder as "sample" + name + ".png". The
                // enqueue id is not kept, so this method cannot track the download later.
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, "sample" + fileName + ".png");

                //get download service and enqueue file
                DownloadManager manager = (DownloadManager)activity.GetSystemService(Android.Content.Context.DownloadService);
                // When isDownloadManagerAvailable returns false, the method does nothing at all
                // and gives no feedback.
                manager.Enqueue(request);
            }
        }

        //Method to check whether Download Manager is available or not
        public static bool isDownloadManagerAvailable(Context context)
        {
            // Any exception, for example from the package query, is logged and treated as "not
            // available".
            try
            {
                // Below API level 9 the answer is always false.
                if ((int)Build.VERSION.SdkInt < 9)
                {
                    return false;
                }
                Intent intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryLauncher);
                // This probes for the system downloads UI activity by its explicit component name,
                // only to test whether it exists.
                intent.SetClassName("com.android.providers.downloads.ui", "com.android.providers.downloads.ui.DownloadList");
                var list = context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
                // Above API level 21 this returns true even when the query finds no activity, so
                // there the probe only matters on API levels 9 to 21.
                return list.Count > 0 || (int)Build.VERSION.SdkInt > 21; //LOLLIPOP
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
                return false;
            }
        }


        /// <summary>
        /// The eventAdvertisements argument is replaced right away by the stored ads for
        /// globalEventId, so whatever list the caller passes in is never read.
        /// </summary>
        public static void GenerateAdvertisement(Context context, List<EventAdvertisements> eventAdvertisements, int globalEventId, ImageView imgAdvertise, LinearLayout linearLayoutbottom, string authToken)
        {            
            eventAdvertisements = SQLClient.getInstance().GetAllEventAdvertisement(globalEventId.ToString());
            // A negative value hides the banner row. Any other value is used as an index into the
            // fetched list.
            var random = Utils.getRandom(eventAdvertisements.Count);

            // This try only covers setting up the banner. Exceptions thrown later inside the click
            // handler happen outside it and are not caught here.
            try
            {
                if (random < 0)
                {
                    linearLayoutbottom.Visibility = Android.Views.ViewStates.Gone;
                }
                else
                {
                    linearLayoutbottom.Visibility = Android.Views.ViewStates.Visible;
                    if (string.IsNullOrEmpty(eventAdvertisements[random].BannerUrl))
                    {
                        // When an ad has no banner URL, the transparent default image is shown,
                        // but the row stays visible and can still get a click handler.
                        imgAdvertise.SetImageResource(Resource.Drawable.defautlImageTransparent);
                    }
                    else
                    {                        
                        // The image loads through the shared cached Picasso instance, with the
                        // transparent image as placeholder until the load finishes.
                        MyApp.picassoWithCache.Load(eventAdvertisements[random].BannerUrl)
                                 .Placeholder(Resource.Drawable.defautlImageTransparent)
                                 .Into(imgAdvertise);
                    }                    

                    // Uri validation
                    if (!string.IsNullOrWhiteSpace(eventAdvertisements[random].PageUrl) && System.Uri.TryCreate(eventAdvertisements[random].PageUrl, UriKind.Absolute, out System.Uri uriResult))
                    {
                        // The handler is only attached when PageUrl parses as an absolute URI. It
                        // captures random, the list and authToken, so a tap acts on the ad chosen
                        // at setup.
                        imgAdvertise.Click += (sender, e) =>
                        {
                            // The ad page opens in WebviewActivity, with its address passed in the
                            // "textUrl" extra.
                            Intent intent = new Intent(context, typeof(WebviewActivity));
                            intent.PutExtra("textUrl", eventAdvertisements[random].PageUrl);
                            context.StartActivity(intent);                            
                            ((Activity)context).OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

                            //added to trigger the gamification service call to claim reward
                            if (GamificationClass.Instance.GetIfGamificationEnabled(globalEventId))
                            {
                                // Both this cast and the one to Activity need context to be an
                                // Activity. Passing any other Context makes the handler throw when
                                // tapped.
                                var activeConnection = ((ConnectivityManager)((ContextWrapper)context).GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                                if ((activeConnection != null) && activeConnection.IsConnected)
                                {
                                    //run activity earn Point for ad in thread                                                                        
                                    Task.Run(async () =>
                                    {
                                        // Points are earned on a thread-pool task. The threshold
                                        // check and the reward toast then run back on the UI
                                        // thread, because they touch views.
                                        var result = await GamificationClass.Instance.EarnPoints(authToken, (int)Core.Model.GamificationRule.BannerAdClick, eventAdvertisements[random].AdvertisementsId, globalEventId);
                                        ((Activity)context).RunOnUiThread(() =>
                                        {
                                            if (GamificationClass.Instance.IsAThresHoldAchieved(globalEventId))
                                            {
                                                CustomToastMessageRewards.DisplayRewardsToast((Activity)context);
                                            }
                                        });
                                    });

                                }
                            }                            
                            // The click is reported on its own, whether or not gamification is on,
                            // but only while a connected network is present.
                            var activeConnection2 = ((ConnectivityManager)((ContextWrapper)context).GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                            if ((activeConnection2 != null) && activeConnection2.IsConnected)
                            {
                                Task.Run(async () =>
                                {
                                    // Because the awaited task is the empty ContinueWith
                                    // continuation, a failed report does not surface as an
                                    // exception here.
                                    await APIClient.getInstance().ReportAdvertisementClick(authToken,Convert.ToInt32(eventAdvertisements[random].AdvertisementsId))
                                                  .ContinueWith(t => { });
                                });
                            }
                        };
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("error..." + ex.Message);
            }
        }

        /// <summary>
        /// Gives one Span per anchor with a valid href. Each Span holds the link text's start and
        /// end offsets in the rendered, tag-free text, in document order.
        /// </summary>
        private static List<Span> GetPlaceholders(Android.Content.Context context, string text)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(text);
            List<Span> texts = new List<Span>();
            // The pattern matches anchor tags with a quoted href and captures the href and the
            // inner markup. Singleline lets an anchor span several lines.
            MatchCollection matches = Regex.Matches(text, @"(<a.*?href=(""|')(?<href>.*?)(""|').*?>(?<value>.*?)</a>)", RegexOptions.Singleline);
            // Matches are handled from last to first, so that removing and inserting text at a
            // later match never shifts the indexes of earlier matches still to be handled.
            for (int i = matches.Count - 1; i >= 0; i--)
            {
                if (Utils.IsURLValid(matches[i].Groups["href"].Value))
                {
                    // The whole anchor is swapped for a GUID string. The GUID survives
                    // Html.FromHtml unchanged, so it can be found again after rendering.
                    stringBuilder.Remove(matches[i].Index, matches[i].Length);
                    Guid uniqueKey = Guid.NewGuid();
                    stringBuilder.Insert(matches[i].Index, uniqueKey);
                    HelperClasses.UrlsLinkSpan span = new HelperClasses.UrlsLinkSpan(context, matches[i].Groups["href"].Value);
                    // The span text is the anchor's inner markup with any nested tags removed,
                    // which is how that text shows once rendered.
                    Span newText = new Span { Guid = uniqueKey.ToString(), Text = Regex.Replace(matches[i].Groups["value"].Value, "<.*?>", string.Empty), LinkSpan = span };
                    texts.Add(newText);
                }
            }
            // Reversing restores document order, which the offset loop below depends on.
            texts.Reverse();
            // The cast relies on Html.FromHtml returning a SpannableStringBuilder.
            Android.Text.SpannableStringBuilder strBuilder = (Android.Text.SpannableStringBuilder)Android.Text.Html.FromHtml(stringBuilder.ToString());
            char[] temp = new char[strBuilder.Length()];
            strBuilder.GetChars(0, strBuilder.Length(), temp, 0);
            string tempStrText = new string(temp);
            foreach (var text1 in texts)
            {
                // Each GUID is located in turn and then replaced by its text, so later offsets are
                // measured against text that is already substituted. For example, with a
                // 36-character GUID and the text "Click here" at index 4, Start is 4 and End is
                // 14, and every later marker moves 26 characters to the left.
                text1.Start = tempStrText.IndexOf(text1.Guid);
                // Trailing whitespace is left out of End, so the link does not cover trailing
                // spaces.
                text1.End = text1.Start + text1.Text.TrimEnd().Length;
                tempStrText = tempStrText.Replace(text1.Guid, text1.Text);
            }
            return texts;
        }

        /// <summary>
        /// Links both HTML anchors and bare web URLs in text using UrlsLinkSpan, then puts the
        /// result in textView. If anything throws, the view is left as it was.
        /// </summary>
        public static void MakeUrlsClickable(Android.Widget.TextView textView, Android.Content.Context context, string text)
        {
            try
            {
                List<Span> placeholders = GetPlaceholders(context, text);
                // Linkify runs on a lowercased rendering. Its offsets are then applied to the
                // original-case rendering, which relies on lowercasing keeping the length the
                // same.
                Android.Text.SpannableStringBuilder strBuilderswithoutModifyingHTML = (Android.Text.SpannableStringBuilder)Android.Text.Html.FromHtml(text.ToString().ToLower());
                Android.Text.SpannableStringBuilder strBuilder = (Android.Text.SpannableStringBuilder)Android.Text.Html.FromHtml(text.ToString());                
                Android.Text.Util.Linkify.AddLinks(strBuilderswithoutModifyingHTML, Android.Text.Util.MatchOptions.WebUrls);
                var spans = strBuilderswithoutModifyingHTML.GetSpans(0, strBuilderswithoutModifyingHTML.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                List<Span> span_info = new List<Span>();
                foreach (Java.Lang.Object span in spans)
                {
                    int start = strBuilderswithoutModifyingHTML.GetSpanStart(span);
                    int end = strBuilderswithoutModifyingHTML.GetSpanEnd(span);
                    char[] temp = new char[end - start];
                    // The URL text is copied from the original-case builder, so links keep their
                    // original case.
                    strBuilder.GetChars(start, end, temp, 0);
                    HelperClasses.UrlsLinkSpan linkclickable = new HelperClasses.UrlsLinkSpan(context, new string(temp));
                    span_info.Add(new Span() { Start = start, End = end, LinkSpan = linkclickable });
                }
                foreach (Span info in span_info)
                {
                    // ExclusiveExclusive means text typed later at either edge of a link is not
                    // added to the link.
                    strBuilder.SetSpan(info.LinkSpan, info.Start, info.End, Android.Text.SpanTypes.ExclusiveExclusive);
                }
                // Placeholder offsets were worked out on a rendering where each anchor's text took
                // its place, which matches how FromHtml renders the anchor here, so the offsets
                // line up.
                foreach (var placeholder in placeholders)
                {
                    Java.Lang.Object[] oldSpans = strBuilder.GetSpans(placeholder.Start, placeholder.End, Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                    if (oldSpans != null && oldSpans.Length > 0)
                    {
                        // Only the first URLSpan in the range is removed before the custom span is
                        // added. This drops the span FromHtml made for the anchor, or an
                        // overlapping Linkify link.
                        strBuilder.RemoveSpan(oldSpans[0]);
                    }
                    int length = strBuilder.Length();
                    // An end past the text is cut back to the text length. A placeholder whose
                    // start is also past the end is skipped.
                    if (placeholder.End <= length)
                    {
                        strBuilder.SetSpan(placeholder.LinkSpan, placeholder.Start, placeholder.End, Android.Text.SpanTypes.ExclusiveExclusive);
                    }
                    else if (placeholder.Start <= length)
                    {
                        strBuilder.SetSpan(placeholder.LinkSpan, placeholder.Start, length, Android.Text.SpanTypes.ExclusiveExclusive);
                    }
                }
                textView.SetText(strBuilder, TextView.BufferType.Spannable);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

         
        public static float DipToPixels(Context context, float dipValue)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            // Dip values are multiplied by the screen density; for example, 16 at density 2.0
            // gives 32 pixels.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dipValue, metrics);
        }

        public static float DipToScalablePixels(Context context, float dipValue)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            // The value is converted as sp, not dip, so the user's font scale is included. For
            // example, 16 at density 2.0 with a font scale of 1.15 gives 36.8.
            return TypedValue.ApplyDimension(ComplexUnitType.Sp, dipValue, metrics);
        }


        /// <summary>
        /// This method will return true if the color is of dark color.
        /// </summary>
        public static bool IsColorDark(Color color)
        {
            // Darkness is one minus the weighted brightness (0.299 R + 0.587 G + 0.114 B) over
            // 255. White gives 0 and a mid grey of 128 gives about 0.5.
            double darkness = 1 - (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
            // The threshold is inclusive, so only colors with a weighted brightness of about 204
            // or more count as light.
            if (darkness <= 0.2)
            { // It's a light color
                return false;
            }
            else { // It's a dark color
                return true;
            }
        }


        public static Point GetNavigationBarSize(Context context)
        {
            Point appUsableSize = GetAppUsableScreenSize(context);
            Point realScreenSize = GetRealScreenSize(context);

            // If either measurement comes back empty, as GetRealScreenSize can on old API levels,
            // the result is a zero size.
            if (appUsableSize.X == 0 && appUsableSize.Y == 0 || realScreenSize.X == 0 && realScreenSize.Y == 0)
            {
                return new Point();
            }
            // navigation bar on the side
            else if (appUsableSize.X < realScreenSize.X)
            {
                return new Point(realScreenSize.X - appUsableSize.X, 0);
            }

            // navigation bar at the bottom
            else if (appUsableSize.Y < realScreenSize.Y)
            {
                // For example, a real screen of 1080 x 1920 with a usable area of 1080 x 1794
                // gives (0, 126).
                return new Point(0, realScreenSize.Y - appUsableSize.Y);
            }

            // navigation bar is not present
            else
            {
                return new Point();
            }
        }

        public static Point GetAppUsableScreenSize(Context context)
        {

            var manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = manager.DefaultDisplay;
            Point size = new Point();
            // Display.GetSize reports the area left to the app, which excludes system decorations
            // such as the navigation bar.
            display.GetSize(size);
            return size;
        }

        public static Point GetRealScreenSize(Context context)
        {
            var manager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            Display display = manager.DefaultDisplay;
            var size = new Point();

            // From API level 17 the platform call is used. API levels 14 to 16 use the hidden
            // raw-size getters through reflection. Below 14 the size stays (0, 0).
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                display.GetRealSize(size);
            }
            else if ((int)Build.VERSION.SdkInt >= 14)
            {
                try
                {

                    Java.Lang.Class cls = Java.Lang.Class.FromType(typeof(Display));
                    size.Y = (Int32)cls.GetMethod("getRawHeight").Invoke(display);
                    size.X = (Int32)cls.GetMethod("getRawWidth").Invoke(display);
                }
                catch (Java.Lang.IllegalAccessException e)
                {
                    // On the three caught reflection failures the size stays as (0, 0) and is
                    // still returned. Other exception types are not caught here.
                    Logger.PrintErrorMessage("IllegalAccessException: " + e);
                }
                catch (Java.Lang.Reflect.InvocationTargetException e)
                {
                    Logger.PrintErrorMessage("InvocationTargetException: " + e);
                }
                catch (Java.Lang.NoSuchMethodException e)
                {
                    Logger.PrintErrorMessage("NoSuchMethodException: " + e);
                }
            }

            return size;
        }


        /// <summary>
        /// Builds the intent but does not start it. The caller must start it to show LoadingPage,
        /// with a serialized BasePageModel and its type name as extras.
        /// </summary>
        public static Intent NavigateStartPage(Context context, string comeFrom, string brandId)
        {
            Intent intent = new Intent(context, typeof(FormsEntryActivity));
            try
            {
                intent.PutExtra("pageName", typeof(LoadingPage).FullName);
                intent.PutExtra("pageData", JsonConvert.SerializeObject(new BasePageModel { Title = "Test" }));
                intent.PutExtra("pageDataTypeName", typeof(BasePageModel).FullName);
                intent.PutExtra("ComeFrom", comeFrom);
                intent.PutExtra("BrandId", brandId);
            }
            catch (System.Exception ex)
            {
                // If adding extras throws, a toast shows the message and the intent is still
                // returned, maybe with only some extras set.
                Android.Widget.Toast.MakeText(context, "Toast on Navigate STart Oage " + ex.Message, ToastLength.Long).Show();

            }

            return intent;
        }

        public static void NavigateAndroid<T>(Activity activity, object data = null)
        {
            Intent intent = new Intent(activity, typeof(FormsEntryActivity));
            intent.PutExtra("pageName", typeof(T).FullName);
            // The data goes through a static field and not the intent, so it is shared by the
            // whole process and is replaced by the next call before it is read.
            FormsEntryActivity.BindingContext = data;
            activity.StartActivity(intent);
        }

        /// <summary>
        /// An extension method on Activity. ContextCompat resolves the color resource against the
        /// activity's theme, and the result is wrapped as a Color.
        /// </summary>
        public static Color GetColorEx(this Activity context, int id)
        {
            return new Color(ContextCompat.GetColor(context, id));
        }


        /// <summary>
        /// This flag detects whether the device is TABLET or not.
        /// </summary>
        /// <param name="context">context variable</param>
        /// <returns></returns>
        public static bool IsTablet(Context context)
        {
            // Both the large and the xlarge screen-size classes count as tablets.
            bool xlarge = (context.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) == Android.Content.Res.ScreenLayout.SizeXlarge;
            bool large = (context.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) == Android.Content.Res.ScreenLayout.SizeLarge;

            return (xlarge || large);
        }

        /// <summary>
        /// This is another method to verify the tablets
        /// </summary>
        /// <param name="context"></param>
        /// <param name="displayMetrics"></param>
        /// <returns></returns>
        public static bool IsTablet(Context context, DisplayMetrics displayMetrics)
        {
            int width = displayMetrics.WidthPixels;
            int height = displayMetrics.HeightPixels;
            // Pixels divided by physical dpi give inches. For example, 1200 x 1920 at 320 dpi
            // gives 3.75 x 6.0, about a 7.1 inch diagonal, so it counts as a tablet.
            double wi = (double)width / (double)displayMetrics.Xdpi;
            double hi = (double)height / (double)displayMetrics.Ydpi;
            double x = System.Math.Pow(wi, 2);
            double y = System.Math.Pow(hi, 2);
            double displaySize = System.Math.Sqrt(x + y);
            // A 1080 x 1920 screen at 420 dpi measures about 5.2 inches, which is below the 6.5
            // cutoff, so it does not count as a tablet.
            return (displaySize >= 6.5);
        }

        public static void StatusBarColor(Activity ctx)
        {
            //styling top nav background color
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                try
                {
                    
                    // The translucent flag is cleared and the system-bar-backgrounds flag is
                    // added, because SetStatusBarColor only takes effect when the window draws the
                    // bar background.
                    ctx.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                    ctx.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

                    // WelcomeActivity always gets a fixed color. Every other activity uses the
                    // configured top nav background, and if that string fails to parse, the status
                    // bar is left as it was.
                    Color color = ctx.GetType() == typeof(WelcomeActivity) ? Color.ParseColor("#4c7e90") : Color.ParseColor(Utils.topNavBackgroundColor);
                    ctx.Window.SetStatusBarColor(color);
                }
                catch (System.Exception)
                {
                }
            }

            if ((int)Build.VERSION.SdkInt >= 23)
            {
                //styling top nav text color
                try
                {
                    Android.Views.View decorView = ctx.Window.DecorView;

                    // On API level 23 and above the icon style follows the brightness of the
                    // configured foreground color.
                    Color fore_Color = Color.ParseColor(Utils.topNavForegroundColor);
                    var isForegroundDark = Utils.IsColorDark(fore_Color.R, fore_Color.G, fore_Color.B);
                    if (isForegroundDark == true)
                    {
                        //set to Light-colored top bar
                        decorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
                    }
                    else
                    {
                        //set to Dark-colored top bar
                        decorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }


        /// <summary>
        /// This method returns the CustomMonth Name passing the month Number as Parameter
        /// </summary>
        /// <param name="ctx">Context of the Activity</param>
        /// <param name="monthNo">Month Number(1 - 12)</param>
        /// <returns>Month Name</returns>
        public static string GetMonthName(Android.Content.Context ctx, int monthNo)
        {
            string stringMonth = System.String.Empty;
            // The number is compared as its string form. Any number outside 1 to 12, including 0
            // and negatives, falls through and returns the empty string.
            switch (monthNo.ToString())
            {
                case "1":
                case "01":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_jan);//"January";
                    break;
                case "2":
                case "02":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_feb);//"February";
                    break;
                case "3":
                case "03":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_mar);//"March";
                    break;
                case "4":
                case "04":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_apr);//"April";
                    break;
                case "5":
                case "05":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_may);//"May";
                    break;
                case "6":
                case "06":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_jun);//"June";
                    break;
                case "7":
                case "07":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_jul);//"July";
                    break;
                case "8":
                case "08":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_aug);//"August";
                    break;
                case "9":
                case "09":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_sep);//"September";
                    break;
                case "10":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_oct);//"October";
                    break;
                case "11":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_nov);//"November";
                    break;
                case "12":
                    stringMonth = ctx.Resources.GetString(Resource.String.feb_dec);//"December";
                    break;
            }
            return stringMonth;
        }
        /// <summary>
        /// This method returns the Formaated time(HH:mm AM/PM) of the given parameter HH and mm
        /// </summary>
        /// <param name="hour">Houres(HH)</param>
        /// <param name="minutes">Minutes(mm)</param>
        /// <returns>Formatted Time(HH:mm AM/PM)</returns>
        public static string GetTimeFormat(int hour, int minutes)
        {
            string meridaString = "";
            // This converts a 24-hour time. For example, (0, 5) gives "12:05 AM", (12, 30) gives
            // "12:30 PM", (13, 0) gives "1:00 PM" and (9, 45) gives "9:45 AM".
            if (hour > 12)
            {
                // Hours are not checked against a range, so 25 becomes "13", and the hour is never
                // zero-padded.
                hour = hour - 12;
                meridaString = "PM";
            }
            else if (hour == 0)
            {
                hour = hour + 12;
                meridaString = "AM";
            }
            else if (hour == 12)
            {
                meridaString = "PM";
            }
            else
            {
                meridaString = "AM";
            }

            string minuteFormat = "";
            if (minutes < 10)
            {
                // Minutes below 10 get a leading zero, so 7 gives "07".
                minuteFormat = "0" + minutes;
            }
            else
            {
                minuteFormat = "" + minutes;
            }
            return new System.Text.StringBuilder().Append(hour).Append(':')
                                      .Append(minuteFormat).Append(" ").Append(meridaString).ToString();
        }

        /// <summary>
        /// This method helps to make the word or sentence clickeable if it is found as URL.
        /// </summary>
        /// <param name="ctx">the context of the application</param>
        /// <param name="strBuilder">SpnableStringBuilder with HTML replcements</param>
        /// <param name="span">the URLSpan of the string..</param>
        public static void MakeLinkClickable(Context ctx, SpannableStringBuilder strBuilder, URLSpan span)
        {
            try
            {
                int start = strBuilder.GetSpanStart(span);
                int end = strBuilder.GetSpanEnd(span);
                SpanTypes flags = strBuilder.GetSpanFlags(span);
                // The new span gets the old span's range and flags before the old URLSpan is
                // removed, so the text is never left without a link. Any failure is ignored.
                HelperClasses.UrlsLinkSpan clickable = new HelperClasses.UrlsLinkSpan(ctx, span.URL);
                strBuilder.SetSpan(clickable, start, end, flags);
                strBuilder.RemoveSpan(span);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// This method will replace the currently added string with URLSpan content with the existing URLSpans. 
        /// </summary>
        /// <param name="text"></param>
        /// <param name="ctx"></param>
        /// <param name="html"></param>
        public static void SetTextViewHTML(TextView text, Context ctx, string html)
        {
            try
            {
                ICharSequence sequence = Html.FromHtml(html);
                SpannableStringBuilder strBuilder = new SpannableStringBuilder(sequence);
                // Two copies of the same rendering are made. One keeps the HTML anchors and the
                // other is for Linkify, so that finding bare URLs does not disturb the anchor
                // spans.
                SpannableStringBuilder strBuilderLinkify = new SpannableStringBuilder(sequence);
                var urls = strBuilder.GetSpans(0, sequence.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                foreach (Android.Text.Style.URLSpan span in urls)
                {
                    // Each anchor URLSpan in strBuilder is swapped for a UrlsLinkSpan with the
                    // same range and flags.
                    Util.MakeLinkClickable(ctx, strBuilder, span);
                }
               
                // AddLinks returns false when it finds no web URL, and then the detection step is
                // skipped.
                if(Android.Text.Util.Linkify.AddLinks(strBuilderLinkify, Android.Text.Util.MatchOptions.WebUrls))
                {
                    var urlss = strBuilderLinkify.GetSpans(0, sequence.Length(), Java.Lang.Class.FromType(typeof(Android.Text.Style.URLSpan)));
                    foreach (Android.Text.Style.URLSpan span in urlss)
                    {
                        int start = strBuilderLinkify.GetSpanStart(span);
                        int end = strBuilderLinkify.GetSpanEnd(span);
                        SpanTypes flags = strBuilderLinkify.GetSpanFlags(span);
                        HelperClasses.UrlsLinkSpan clickable = new HelperClasses.UrlsLinkSpan(ctx, span.URL);
                        // Offsets from the Linkify copy apply directly to strBuilder, because both
                        // copies come from the same sequence and have the same text.
                        strBuilder.SetSpan(clickable, start, end, flags);
                        strBuilder.RemoveSpan(span);
                    }
                }
                               
                text.SetText(strBuilder, TextView.BufferType.Spannable);
                // LinkMovementMethod is needed for taps on the clickable spans to reach them. If
                // anything above throws, the view keeps its old text.
                text.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                text.LinksClickable = true;
            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Announce for Voice over
        /// </summary>
        /// <param name="message"></param>
        public static void AnnounceTheEvent(Context ctx, string message)
        {
            var accessibilityManager = (AccessibilityManager)ctx.GetSystemService(Context.AccessibilityService);
            // Nothing is sent when no accessibility service is enabled, so the call costs nothing
            // for most users.
            if (accessibilityManager != null && accessibilityManager.IsEnabled)
            {
                var acEvent = AccessibilityEvent.Obtain();
                acEvent.EventType = EventTypes.Announcement;
                // The message becomes the announcement text that an enabled screen reader reads
                // out.
                acEvent.Text.Add(new Java.Lang.String(message));

                if (accessibilityManager != null && accessibilityManager.IsEnabled)
                {
                    accessibilityManager.SendAccessibilityEvent(acEvent);
                }
            }
        }

        public static DeepLink ParseDeepLink(Uri data)
        {
            var link = new DeepLink();
            // A missing or empty parameter leaves its property null. For example,
            // "?eventid=42&eventcode=ABC" gives EventId "42", AppAccessCode "ABC" and UserId null.
            var eventId = data.GetQueryParameter("eventid");
            if (eventId != null && !string.IsNullOrEmpty(eventId))
            {
                link.EventId = eventId;
            }
            var eventCode = data.GetQueryParameter("eventcode");
            if (eventCode != null && !string.IsNullOrEmpty(eventCode))
            {
                // The "eventcode" parameter is stored as AppAccessCode.
                link.AppAccessCode = eventCode;
            }
            if (!string.IsNullOrEmpty(data.GetQueryParameter("user")))
            {
                link.UserId = data.GetQueryParameter("user");
            }
            return link;
        }
    }


    /// <summary>
    /// One link range inside rendered text. Start is inclusive and End exclusive, as span APIs
    /// expect, and Guid is only the marker used while GetPlaceholders locates the text.
    /// </summary>
    public class Span
    {
        public string Guid { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public string Text { get; set; }
        public HelperClasses.UrlsLinkSpan LinkSpan { get; set; }
    }

    /// <summary>
    /// The values taken from a deep-link URI by ParseDeepLink. Any property whose parameter was
    /// missing or empty stays null.
    /// </summary>
    public class DeepLink
    {
        public string EventId { get; set; }
        public string AppAccessCode { get; set; }
        public string UserId { get; set; }
    }
}
