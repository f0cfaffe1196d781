/*
 * Lets the user create a personal program entry with a title, description, date and time, saves it
 * to the local database under the current event and schedules a reminder for it. OnCreate wires
 * the screen in a fixed order: font capping, layout inflation, widget lookup, then styling and
 * click routing. Date and time live only as the text of two labels: they are filled with the
 * current moment at start, rewritten by the picker callbacks, and parsed back into a DateTime on
 * save. The file also holds a Picasso target that paints a loaded bitmap as an image background.
 * It also holds a splash activity that switches the active app and then opens the theme screen
 * once loading completes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using EventApp.HelperClasses;
using EventApp.Models;
using EventApp.Core.HelperClasses;
using Newtonsoft.Json.Linq;

using DateHelper = EventApp.Core.HelperClasses.DateHelper;

namespace EventApp
{
    /// <summary>
    /// Implements the click, time-set and date-set listener interfaces itself, so it passes this to
    /// the views and picker dialogs, and OnClick sorts the clicks by view id.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/Theme.NoOverlay")]
    internal class AddMyProgramActivity : Activity, View.IOnClickListener, TimePickerDialog.IOnTimeSetListener, DatePickerDialog.IOnDateSetListener
    {
        RelativeLayout mRelTopNav;
        TextView mTxtBackArrow;
        TextView mTxtTopNavTitle;
        EditText mEdtProgramTitle;
        EditText mEdtProgramDescription;
        LinearLayout mLinDate;
        LinearLayout mLinTime;
        TextView mTxtDateIcon;
        /// <summary>
        /// The date and time labels are the only store of the chosen moment; SaveProgram joins and
        /// parses their text, so both must stay in a format Convert.ToDateTime accepts.
        /// </summary>
        TextView mTxtDateText;
        TextView mTxtTimeIcon;
        TextView mTxtTimeText;
        Button mBtnSave;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Font scale is capped before SetContentView so the inflated layout uses the reduced
            // text size; InitializeWidgets must run before the styling and click methods because
            // they read the fields it fills.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.AddMyProgramLayout);
            InitializeWidgets();
            SetTopNavigationBar();
            SetPreferences();
            SetUI();
            InitializeClicks();
        }

        void SetTabletFontScaling()
        {
            Configuration configuration = Resources.Configuration;
            var currFontScale = Resources.Configuration.FontScale;
            // Applies only below API level 24, on tablets whose font scale exceeds 1.5.
            // ScaledDensity is recomputed so sp sizes follow the capped scale, e.g. a density of
            // 2.0 gives a scaled density of 1.5 × 2.0 = 3.0.
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && currFontScale > 1.5)
            {
                configuration.FontScale = 1.5f;
                var wm = Android.Runtime.Extensions.JavaCast<Android.Views.IWindowManager>(GetSystemService(Android.Content.Context.WindowService));
                DisplayMetrics metrics = Resources.DisplayMetrics;
                wm.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        void SetPreferences()
        {
        }

        void InitializeWidgets()
        {
            mRelTopNav = FindViewById<RelativeLayout>(Resource.Id.relTopNav);
            mTxtBackArrow = FindViewById<TextView>(Resource.Id.txtBackArrow);
            mTxtTopNavTitle = FindViewById<TextView>(Resource.Id.txtTopNavTitle);
            mEdtProgramTitle = FindViewById<EditText>(Resource.Id.edtProgramTitle);
            mEdtProgramDescription = FindViewById<EditText>(Resource.Id.edtProgramDescription);
            mLinDate = FindViewById<LinearLayout>(Resource.Id.linDate);
            mLinTime = FindViewById<LinearLayout>(Resource.Id.linTime);
            mTxtDateIcon = FindViewById<TextView>(Resource.Id.txtDateIcon);
            mTxtDateText = FindViewById<TextView>(Resource.Id.txtDateText);
            mTxtTimeIcon = FindViewById<TextView>(Resource.Id.txtTimeIcon);
            mTxtTimeText = FindViewById<TextView>(Resource.Id.txtTimeText);
            mBtnSave = FindViewById<Button>(Resource.Id.btnSave);

            mEdtProgramTitle.FocusChange += MEdtProgramTitle_FocusChange;
        }

        /// <summary>
        /// Fires on both gaining and losing focus; putting the cursor at index 0 keeps the start of
        /// a long title in view.
        /// </summary>
        void MEdtProgramTitle_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            mEdtProgramTitle.SetSelection(0);
        }

        void SetTopNavigationBar()
        {
            mRelTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            mTxtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // The text is a glyph code drawn by the FontAwesome typeface set on the line above, so
            // the typeface and the code must change together.
            mTxtBackArrow.Text = "\uF104";
            mTxtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            mTxtBackArrow.Click += (sender, e) =>
            {
                OnBackPressed();
            };

            mTxtTopNavTitle.Text = Resources.GetString(Resource.String.add_program);
            mTxtTopNavTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            mTxtTopNavTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
        }

        void SetUI()
        {
            mTxtDateIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            mTxtDateIcon.SetTextColor(Color.Black);
            mTxtDateIcon.Text = "\uF073";

            mTxtTimeIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            mTxtTimeIcon.SetTextColor(Color.Black);
            mTxtTimeIcon.Text = "\uF017";

            mTxtDateText.SetTextColor(Color.Black);
            // The initial labels hold the current moment as "dd MMMM yyyy" and the 12-hour "hh:mm
            // tt"; these are what gets saved if the user never opens a picker.
            mTxtDateText.Text = DateTime.Now.ToString("dd MMMM yyyy");

            mTxtTimeText.SetTextColor(Color.Black);
            mTxtTimeText.Text = DateTime.Now.ToString("hh:mm tt");
        }

        void InitializeClicks()
        {
            // All three views route to OnClick, which switches on the view id.
            mLinDate.SetOnClickListener(this);
            mLinTime.SetOnClickListener(this);
            mBtnSave.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.linDate:
                    // DatePickerDialog takes a zero-based month, hence Month - 1; OnDateSet adds 1
                    // back, so choosing the third month arrives as 2 and is named as month 3.
                    new DatePickerDialog(this, this, DateTime.Now.Year, DateTime.Now.Month - 1, DateTime.Now.Day).Show();
                    break;
                case Resource.Id.linTime:
                    // The false argument opens the picker in 12-hour mode, matching the "hh:mm tt"
                    // label.
                    new TimePickerDialog(this, this, DateTime.Now.Hour, DateTime.Now.Minute, false).Show();
                    break;
                case Resource.Id.btnSave:
                    SaveProgram();
                    break;
            }
        }

        async void SaveProgram()
        {
            // The title is the only required field; an empty title shows a toast and nothing is
            // saved, while an empty description is accepted.
            if (string.IsNullOrEmpty(mEdtProgramTitle.Text))
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.program_title_required), ToastLength.Long).Show();
                return;
            }

            var program = new Programs();
            // One tick-based number serves as both Id and programItemId; the later FindIndex
            // lookup matches on programItemId.
            int id = (int)DateTime.Now.Ticks;
            program.programItemId = id;
            program.Id = id;
            program.Title = mEdtProgramTitle.Text;
            program.Description = mEdtProgramDescription.Text;

            // The label texts are joined with a space and parsed by Convert.ToDateTime under the
            // current culture before DateHelper.ParseDateSafe. The one resulting value becomes
            // StartDate, dateTime and the reminder time.
            DateTime datetime = DateHelper.ParseDateSafe(Convert.ToDateTime(mTxtDateText.Text + " " + mTxtTimeText.Text));
            program.StartDate = datetime;
            program.dateTime = datetime;
            program.MyProgram = 1;

            // The event id is read from secure storage under a key built from the current app id
            // and "GlobalEventId", then converted to int. It files the program under that event
            // and selects the list searched for the reminder index.
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            string eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            program.eventId = Convert.ToInt32(eventId);
            program.IsManuallyAdded = true;
            program.Track = string.Empty;

            SQLClient.getInstance().SaveProgram(program);

            // reminderIndex is the new program's position in that event's list as the database
            // returns it, or -1 from FindIndex if no entry has its programItemId.
            var reminderIndex = SQLClient.getInstance().GetMyProgramList(Convert.ToInt32(eventId)).FindIndex(x => x.programItemId == program.programItemId);
            RemindersHelperClass.AddReminder(this, reminderIndex, datetime, program.Title, program.programItemId, "MyProgramReminder");

            // The dialog's callback, HandleCLicked, closes the activity and returns to the
            // previous screen.
            DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.my_program), Resources.GetString(Resource.String.program_added_successfully), HandleCLicked, false);
        }

        void HandleCLicked(bool isClick)
        {
            Finish();
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Util.GetTimeFormat builds the label from the 24-hour hour and minute the picker
            // reports.
            mTxtTimeText.Text = Util.GetTimeFormat(hourOfDay, minute);
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            // Builds "day monthName year" with the month shifted back to one-based; the day is not
            // zero-padded, unlike the initial "dd" label.
            mTxtDateText.Text = dayOfMonth + " " + Util.GetMonthName(this, month + 1) + " " + year;
        }

        /// <summary>
        /// AttachBaseContext runs before OnCreate, so the cap from useCustomConfig covers every
        /// resource lookup of the activity on all API levels, unlike SetTabletFontScaling.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Clamps the font scale to Util.TabFontScaleFactor on tablets or to
        /// Util.MobileThresholdScaleFactor on other devices. The fresh Configuration sets only
        /// FontScale, so it overrides just that field; at or under the limit, the context keeps the
        /// current configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            var isTablet = Util.IsTablet(context, metrics);
            if (isTablet)
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Configuration configuration = new Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }

    /// <summary>
    /// Picasso target: only OnBitmapLoaded acts, wrapping the bitmap in a BitmapDrawable built with
    /// the given resources and setting it as the view's background; failure and placeholder
    /// callbacks do nothing.
    /// </summary>
    public class SplashTarget : Java.Lang.Object, Square.Picasso.ITarget
    {
        Android.Content.Res.Resources resources;
        ImageView imgSplash;

        public SplashTarget(Android.Content.Res.Resources resources, ImageView imgSplash)
        {
            this.resources = resources;
            this.imgSplash = imgSplash;
        }


        public void Dispose()
        {

        }

        public void OnBitmapFailed(Android.Graphics.Drawables.Drawable p0)
        {

        }

        public void OnBitmapLoaded(Android.Graphics.Bitmap bitmap, Square.Picasso.Picasso.LoadedFrom p1)
        {
            var bitmapDrawable = new Android.Graphics.Drawables.BitmapDrawable(resources, bitmap);
            imgSplash.SetBackgroundDrawable(bitmapDrawable);
        }

        public void OnPrepareLoad(Android.Graphics.Drawables.Drawable p0)
        {

        }
    }



    /// <summary>
    /// NoHistory keeps the splash out of the back stack, so moving on to the theme screen drops it.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, NoHistory = true, Theme = "@style/Theme.NoOverlay")]
    public class AppSplachActivity : Activity
    {
        ImageView imgSplash;
        string AppId;
        string EncryptId;
        string splashUrl;
        Android.Content.Context ctx;
        /// <summary>
        /// Static flag set to true after each app switch completes, readable from other classes.
        /// </summary>
        public static bool isSwitchApp;
        /// <summary>
        /// Bridges async OnCreate and OnResume: OnCreate returns at its first await, so OnResume
        /// can run first and waits on this task before moving on.
        /// </summary>
        System.Threading.Tasks.TaskCompletionSource<bool> appLoaded = new System.Threading.Tasks.TaskCompletionSource<bool>();

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.SplashScreenLayout);
            ctx = this;
            imgSplash = (ImageView)FindViewById(Resource.Id.imgSplashScreen);

            DisplayMetrics displayMetrics = Resources.DisplayMetrics;
            int ScaledWidth = displayMetrics.WidthPixels;
            int ScaledHeight = displayMetrics.HeightPixels;
            try
            {
                // This first splash load is best effort; any exception from building the URL or
                // loading is swallowed so the switch continues.
                splashUrl = EventApp.Models.ApplicationInfo.GetContainerAppSplashScreens("android", ScaledWidth, ScaledHeight, "width");
                MyApp.picassoWithCache.Load(System.Net.WebUtility.UrlDecode(splashUrl)).Placeholder(Resource.Drawable.splashscreenplaceholder).Into(new SplashTarget(this.Resources, imgSplash));
            }
            catch (Exception)
            {
            }
            // Without "encryptid", the "activeAppId" extra names the app directly; with it, the
            // app id comes from GetContainerAppInfo. In both branches the previously current app
            // is marked false in the launcher DB before the new id is stored, so the order of
            // these calls matters.
            EncryptId = Intent.GetStringExtra("encryptid");
            if (string.IsNullOrEmpty(EncryptId))
            {
                //Load app
                var appId = Intent.GetStringExtra("activeAppId");
                var appInfo = await APIClient.getInstance().GetApplicationInfo(appId);
                RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppStatusInDB(LauncherPreferences.getInstance().GetCurrentAppId().ToString(), false);
                AndroidSecureStorage.GetInstance().SetCurrentAppId(appId);
                AppId = appId;
            }
            else
            {
                var appInfo = await RenleDex.LauncherLib.API.LauncherAPIClient.GetContainerAppInfo(EncryptId);
                RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppStatusInDB(LauncherPreferences.getInstance().GetCurrentAppId().ToString(), false);
                AndroidSecureStorage.GetInstance().SetCurrentAppId(appInfo.AppId.ToString());
                AppId = appInfo.AppId.ToString();
            }

            //Setting Current Splash Url
            splashUrl = EventApp.Models.ApplicationInfo.GetContainerAppSplashScreens("android", ScaledWidth, ScaledHeight, "width");
            if (!string.IsNullOrEmpty(splashUrl))
            {
                LauncherPreferences.getInstance().setCurrentSplash(splashUrl);
            }
            MyApp.picassoWithCache.Load(System.Net.WebUtility.UrlDecode(splashUrl)).Placeholder(Resource.Drawable.splashscreenplaceholder).Into(new SplashTarget(this.Resources, imgSplash));
            isSwitchApp = true;
            // TrySetResult does not throw if the task has already completed.
            appLoaded.TrySetResult(true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Waits off the UI thread for loading to finish, pauses 500 ms, then starts
            // SetAppThemeActivity on the UI thread; each resume schedules its own start.
            System.Threading.Tasks.Task.Run(async () =>
            {
                await appLoaded.Task;
                await System.Threading.Tasks.Task.Delay(500);
                RunOnUiThread(() =>
                {
                    Android.Content.Intent setAppThemeIntent = new Android.Content.Intent(this, typeof(SetAppThemeActivity));
                    this.StartActivity(setAppThemeIntent);
                });
            });
        }
    }
}
