/*
 * Shows the details of a program as swipeable pages in a ViewPager with a title indicator, opened
 * at the page named by the launching intent. OnCreate reads the app id, event code, auth token and
 * event id from secure storage, writes some intent extras back to storage, styles the top bar and
 * records a program view with analytics. When opened from a reminder, it checks the event instance
 * with the server and, if the instance was removed, offers to leave the event. The calendar icon
 * finds the program on the current page and, after the user confirms, adds it to the device
 * calendar. Font scale is capped in AttachBaseContext, and also in OnCreate on older tablets.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SQLite;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.CurrentActivity;
using Plugin.Media;

namespace EventApp
{
    [Activity(Label = "ProgramDetails", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProgramDetailsSlideActivity : FragmentActivity
    {
        public ProgramFragmentAdapter _fragmentAdapter;
        public DK.Ostebaronen.Droid.ViewPagerIndicator.IPageIndicator _pageIndicator;
        public ViewPager _viewPager;

        /// <summary>
        /// IndexId is 1-based, and ActivityType "ProgramTrack" switches the calendar lookup to
        /// track filtering; all these values come from intent extras.
        /// </summary>
        string ProgramId, IndexId, ActivityType, StartDate;
        RelativeLayout RelativeTopNav;
        TextView txtBackIcon, ProgramImgTitle;
        /// <summary>
        /// Request codes compared against requestCode in OnRequestPermissionsResult.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        string AuthToken, comefromReminder, privateEventCode;
        TextView txt_program_addcalendaricon;
        const int MEETING_REQUEST = 22;
        /// <summary>
        /// Set only by the calendar icon click, and read again when the MEETING_REQUEST permission
        /// result arrives; it stays null until that click has run.
        /// </summary>
        Programs ProgramListItem;
        int GlobleEventId;
        private int AppId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Android requires window features to be requested before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            // Runs before the layout is inflated, so the inflated views pick up the capped scale.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.ProgramDetailsLayout);
            Util.StatusBarColor(this);
            

            // All setup shares one try, so the first exception skips every later step, such as the
            // click handlers and the reminder check, and is only logged.
            try
            {
                // The async storage calls are blocked on with .Result on the UI thread.
                AppId = HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                privateEventCode = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventCode")).Result;
                AuthToken = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

                string strGlobleEventId = HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;

                // A null string gives 0 here, and non-numeric text throws a FormatException that
                // the outer catch handles.
                GlobleEventId = Convert.ToInt32(strGlobleEventId);

                ProgramId = Intent.GetStringExtra("ProgramId");
                IndexId = Intent.GetStringExtra("IndexId");
                ActivityType = Intent.GetStringExtra("ActivityType");
                Title = Intent.GetStringExtra("Title");
                StartDate = Intent.GetStringExtra("StartDate");
                comefromReminder = Intent.GetStringExtra("CameFromReminder");

                // The extras are stored under app-scoped keys so other code can read them after
                // this screen starts.
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "ActivityType"), ActivityType);
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "StartDate"), StartDate);
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "ProgramTrackTitle"), Title);

                txtBackIcon = FindViewById<TextView>(Resource.Id.nav_backimg);
                ProgramImgTitle = FindViewById<TextView>(Resource.Id.img_program_title);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                // A glyph code point, drawn by the FontAwesome typeface set on the next line.
                txtBackIcon.Text = "\uf104";
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                ProgramImgTitle.SetTypeface(FontFactory.GetFontBold(this), Android.Graphics.TypefaceStyle.Normal);
                ProgramImgTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };

                txt_program_addcalendaricon = FindViewById<TextView>(Resource.Id.txt_program_addcalendaricon);
                txt_program_addcalendaricon.Text = "\uf271";
                txt_program_addcalendaricon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
                txt_program_addcalendaricon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // This assignment is overridden at once by the feature flag check below.
                txt_program_addcalendaricon.Visibility = ViewStates.Visible;

                if (Utils.EnableAddProgramToCalendar == true)
                {
                    txt_program_addcalendaricon.Visibility = ViewStates.Visible;
                }
                else
                {
                    txt_program_addcalendaricon.Visibility = ViewStates.Gone;
                }

                _fragmentAdapter = new ProgramFragmentAdapter(SupportFragmentManager);
                _viewPager = FindViewById<ViewPager>(Resource.Id.viewPagerProgramDetailSlider);
                _viewPager.Adapter = _fragmentAdapter;

                // The pager is 0-based, so IndexId "3" opens page 2. A missing IndexId converts to
                // 0 and gives -1.
                _viewPager.SetCurrentItem(Convert.ToInt32(IndexId) - 1, true);


                _pageIndicator = FindViewById<DK.Ostebaronen.Droid.ViewPagerIndicator.TitlePageIndicator>(Resource.Id.titles_detailsProgram);
                // The indicator is bound only after the adapter is attached, so it can read the
                // pages.
                _pageIndicator.SetViewPager(_viewPager);

                //Analytic Api use for Analytic on Program for visit count
                var ProgID = int.Parse(ProgramId);
                // int.Parse throws on a null or non-numeric ProgramId, and the catch then skips
                // the reminder and calendar setup below.
                AnalyticsClient.Instance.TrackProgramView(ProgID, AuthToken);

                // Static flags on ProgramActivity and TrackItemActivity, raised every time this
                // screen opens.
                ProgramActivity.isBackFromProgram = true;
                TrackItemActivity.isBack = true;

                // Only the exact string "true" triggers the server check.
                if (!string.IsNullOrEmpty(comefromReminder) && comefromReminder == "true")
                {
                    // The request runs off the UI thread, and the outer try does not cover it. Its
                    // continuation marshals back with RunOnUiThread, because it shows a dialog.
                    Task.Run(async () =>
                    {
                        await APIClient.getInstance().GetCurrentInstanceInformation(AuthToken, privateEventCode, string.Empty).ContinueWith(CurrentInstance =>
                        {
                            RunOnUiThread(() =>
                            {

                                // "success" needs no action and any other unlisted result is
                                // ignored. Only "removed" turns off reminders for this event and
                                // asks the user to leave it.
                                if (CurrentInstance.Result == "success")
                                {

                                }
                                else if (CurrentInstance.Result == "removed")
                                {
                                    HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedEventString(AppId, Convert.ToString(GlobleEventId), "MyProgramReminders"), "0");
                                    comefromReminder = "false";
                                    // When the dialog is answered, its button result goes to
                                    // HandleEveClicked.
                                    DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.OK), Resources.GetString(Resource.String.InstanceRemoved), HandleEveClicked, false);
                                }

                            });

                        });
                        
                    });
                }

                txt_program_addcalendaricon.Click += delegate
                {

                    // By default, the list holds programs with an empty Track. For ProgramTrack it
                    // holds programs in the track named by Title on StartDate's calendar day. The
                    // pager's current index selects from this list, so its order and length must
                    // match the adapter's pages.
                    var ProgramList = SQLClient.getInstance().GetProgramList(GlobleEventId).Where(x => x.Track == "").ToList();

                    if (ActivityType == "ProgramTrack")
                    {
                        // Convert.ToDateTime parses with the current culture, and only the date
                        // part is kept for the comparison.
                        DateTime startDate = Convert.ToDateTime(StartDate).Date;
                        ProgramList = SQLClient.getInstance().GetProgramList(GlobleEventId).Where(x => x.Track == Title).Where(x => x.StartDate.Date == startDate).ToList();

                    }
                    ProgramListItem = SQLClient.getInstance().GetItemFromProgramList(ProgramList[_viewPager.CurrentItem].programItemId);

                    Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(this).Create();

                    alertDialog.SetTitle(""); //Add program to Calendar
                    alertDialog.SetMessage("Add program to calendar");
                    // The neutral button only closes the dialog.
                    alertDialog.SetButton3((GetString(Resource.String.Cancel)), (a, b) =>
                    {
                        alertDialog.Dismiss();

                    });

                    // The positive button adds the program, and any failure from the calendar
                    // helper is swallowed.
                    alertDialog.SetButton((GetString(Resource.String.OK)), (a, b) =>
                    {
                        try
                        {
                            HelperClasses.AddtoCalendar.AddEventoCalendar(this, ProgramListItem);
                        }
                        catch (Exception ee)
                        {

                        }

                    });

                    alertDialog.Show();
                };

            }
            catch (System.Exception ex)
            {
                Console.WriteLine("error message" + ex.Message);
            }

        }

        /// <summary>
        /// isClick true leaves the event. It opens AddEventActivity, deletes the event locally, and
        /// resets the stored event id to "0" and the event code to empty, so no current event
        /// remains.
        /// </summary>
        public void HandleEveClicked(bool isClick)
        {
            if (isClick)
            {
                StartActivity(typeof(AddEventActivity));
                OverridePendingTransition(Resource.Animation.ml, Resource.Animation.partControl2);

                SQLClient.getInstance().deleteEvent(GlobleEventId);
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"), "0");
                HelperClasses.AndroidSecureStorage.GetInstance().SetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventCode"), string.Empty);
            }
        }
        /// <summary>
        /// Finishes without calling base, so the custom exit animation replaces the default one.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.mm, Resource.Animation.m2);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The flag is set outside this class when the scanner closes. It is cleared right
            // after showing, so the message appears only once.
            if (Util.IsShowOkDialogOnScannerClose)
            {
                ShowOkDialog(Resources.GetString(Resource.String.QR_WebAccess_Not_Found));
                Util.IsShowOkDialogOnScannerClose = false;
            }
        }

        /// <summary>
        /// The dialog is built on CrossCurrentActivity's current activity, not necessarily this
        /// one. It cannot be cancelled, so the OK button is the only way out. OK also dismisses the
        /// shared HUD dialog.
        /// </summary>
        private async void ShowOkDialog(string message)
        {
            Android.App.AlertDialog adDialog = null;
            adDialog = new Android.App.AlertDialog.Builder(CrossCurrentActivity.Current.Activity).Create();

            adDialog.SetTitle("");
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(Resources.GetString(Resource.String.OK), (s, args) =>
            {
                RunOnUiThread(() => {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                });

            });

            adDialog.Show();
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wrapping the base context means every resource lookup, including the first
            // inflation, sees the capped font scale.
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at TabFontScaleFactor and phones at MobileThresholdScaleFactor. The
        /// new Configuration carries only FontScale, which CreateConfigurationContext applies as an
        /// override. For example, with a phone threshold of 1.15 and a system scale of 1.3, the
        /// context gets 1.15. Below the cap, the unchanged configuration is returned.
        /// </summary>
        Context useCustomConfig(Context context)
        {
            DisplayMetrics dm = context.Resources.DisplayMetrics;


            if (Util.IsTablet(context, dm))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration conf = new Android.Content.Res.Configuration();
                    conf.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(conf);
                }
            }
            else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
            {
                Android.Content.Res.Configuration conf1 = new Android.Content.Res.Configuration();
                conf1.FontScale = Util.MobileThresholdScaleFactor;
                return context.CreateConfigurationContext(conf1);
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }

        /// <summary>
        /// Applies only below API 24, on tablets with a scale above 1.5. It edits the live
        /// configuration and recomputes ScaledDensity as FontScale times Density, so a density of
        /// 2.0 gives 3.0. On newer APIs it does nothing, and the cap comes from AttachBaseContext.
        /// </summary>
        private void SetTabletFontScaling()
        {
            Android.Content.Res.Configuration conf = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;

            if ((int)Build.VERSION.SdkInt < 24)
            {
                if (Util.IsTablet(this))
                {
                    if (fontScale > 1.5)
                    {
                        conf.FontScale = 1.5f;
                        DisplayMetrics displayMetrics = Resources.DisplayMetrics;
                        var windowManager = this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

                        windowManager.DefaultDisplay.GetMetrics(displayMetrics);
                        displayMetrics.ScaledDensity = conf.FontScale * displayMetrics.Density;
                        this.BaseContext.Resources.UpdateConfiguration(conf, displayMetrics);
                    }
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {

           // For a scanner request, the QR scanner opens only if no permission was denied;
           // otherwise the user is sent to settings with the camera message.
           if (requestCode == SCANNER_REQUEST)
            {
                //If permission is granted returned 0
                //If permission is denied returned -1
                bool grantedAllPermissions = true;
                // An empty grantResults array has no Denied entries, so it counts as all granted.
                foreach (Permission perm in grantResults)
                {
                    if (perm == Permission.Denied)
                    {
                        grantedAllPermissions = false;
                    }
                    
                }
                if (grantedAllPermissions)
                {
                    // The two branches differ only in EventCode, which is empty when no private
                    // event code is stored.
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel()
                        {
                            EntityId = Convert.ToInt32(ProgramId),
                            EventId = GlobleEventId,
                            EventCode = "",
                            WebAccessModule = "ProgramVirtualMeeting",
                            Title = Resources.GetString(Resource.String.QR_Code_Title),
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                    else
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this, new WebAccessPageModel()
                        {
                            EntityId = Convert.ToInt32(ProgramId),
                            EventId = GlobleEventId,
                            EventCode = privateEventCode,
                            Title = Resources.GetString(Resource.String.QR_Code_Title),
                            WebAccessModule = "ProgramVirtualMeeting",
                            OverrideBackButton = true,
                            OverrideRightButton = -1
                        });
                    }
                }
                else
                {
                    HelperClasses.SettingHelper.GotoSetting(this, Resources.GetString(Resource.String.Camera_permission_message1));
                }
            }
            else if (requestCode == MEETING_REQUEST && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {

                HelperClasses.AddtoCalendar.AddEventoCalendar(this, ProgramListItem);
            }
            else
            {
                // Other request codes, and denied meeting requests, fall through to the base
                // handler.
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);


            }
        }

    }
}
