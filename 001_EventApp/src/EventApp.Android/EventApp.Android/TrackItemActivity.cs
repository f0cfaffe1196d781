/*
 * Shows the sessions of one track on one day, and opens a session's detail screen when a row is
 * tapped. OnCreate reads the event id from secure storage and reads the track title, item count
 * and day from the launching intent. It then styles the top bar and wires the back and row-click
 * handlers. SetValues builds the list, and OnResume calls it unless the static isBack flag is set;
 * the scroll position saved on a row click is restored right after that rebuild. AttachBaseContext
 * and SetTabletFontScaling cap the system font scale before any layout is inflated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;
using static EventApp.TrackItemAdapter;
using Android.Text.Format;
using EventApp.Core.HelperClasses.UserStateAPI;
using Android.Net;
using static Android.Net.ConnectivityManager;

namespace EventApp
{
  [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
  public class TrackItemActivity : Activity
  {
    #region UIControls  
    TextView txtBackIcon;
    TextView txtHeading, lblDate, txtTitle;
    ListView TrackListview;
    LinearLayout LinearTopNav;
    #endregion

    #region Variables  
    TrackItemAdapter adapter;
    List<Programs> listItems;
    string Title_, NoOfItems, StartDate;
    List<TrackItems> TrackListItems = new List<TrackItems>();
    /// <summary>
    /// Parsed from EvendIdString. Convert.ToInt32 turns a null string into 0 and throws on
    /// non-numeric text, which the catch in OnCreate turns into a toast.
    /// </summary>
    int GlobleEventId;
    /// <summary>
    /// Public and static, so it can be set from outside. When it is true at OnResume the list is
    /// not rebuilt, and both OnCreate and OnResume reset it to false.
    /// </summary>
    public static bool isBack = false;
    string EvendIdString;
    /// <summary>
    /// Adapter position of the first visible row and its pixel offset from the list's top padding.
    /// Both are saved on a row click and passed to SetSelectionFromTop after the next rebuild; they
    /// start at 0, so the first resume shows the top of the list.
    /// </summary>
    int index, top;
    #endregion

    #region OnCreate  
    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // The title feature must be requested before SetContentView, and the font scale is capped
      // first so that the layout is inflated with the capped scale.
      RequestWindowFeature(WindowFeatures.NoTitle); SetTabletFontScaling();
      SetContentView(Resource.Layout.activity_track_item);
      Util.StatusBarColor(this);
      try
      {
        // .Result blocks the UI thread until secure storage answers; the app id selects which
        // app's GlobalEventId key is read.
        int currentAppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
        EvendIdString = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "GlobalEventId")).Result;
        this.GlobleEventId = Convert.ToInt32(EvendIdString);
        //Get intent data from previous screen  
        Title_ = Intent.GetStringExtra("Title");
        NoOfItems = Intent.GetStringExtra("NoOfItems");
        StartDate = Intent.GetStringExtra("StartDate");
        //Text controls  
        txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
        lblDate = FindViewById<TextView>(Resource.Id.lblDate);
        txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
        txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
        //Controls  
        TrackListview = FindViewById<ListView>(Resource.Id.trackList);
        TrackListview.ImportantForAccessibility = ImportantForAccessibility.No;
        LinearTopNav = FindViewById<LinearLayout>(Resource.Id.linTopNav);
        txtBackIcon.Text = "\uf104";
        // Heading is the tracks string resource followed by NoOfItems in parentheses, e.g. a count
        // of 5 gives the label then (5).
        txtHeading.Text = $"{Resources.GetString(Resource.String.tracks)} ({NoOfItems})";
        // Throws if the Title extra is missing; the catch below reports it as a toast, and the
        // rest of the setup is skipped.
        txtTitle.Text = Title_.ToString();
        txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
        txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
        txtTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
        lblDate.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
        // On a dark bar the date takes the bar's own background color; otherwise it takes the
        // bar's foreground color.
        if (Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
        {
          lblDate.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
        }
        else
        {
          lblDate.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
        }
        LinearTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
        txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
        txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
        txtBackIcon.Click += (sender, e) =>
        {
          this.OnBackPressed();
        };

        TrackListview.ItemClick += (sender, e) =>
       {
         try
         {
           // save index and top position
           index = TrackListview.FirstVisiblePosition;
           View v = TrackListview.GetChildAt(0);
           // Offset of the first visible child relative to the list padding, e.g. a child at 40px
           // with 16px top padding gives 24; a list with no children gives 0.
           top = (v == null) ? 0 : (v.Top - TrackListview.PaddingTop);
           // e.Position indexes TrackListItems directly, which matches the rows because the
           // adapter is built over this same list.
           var Selecteditem = TrackListItems[e.Position];
           Intent intent = new Intent(this, typeof(ProgramDetailsSlideActivity));
           // IndexId is the 1-based counter that SetValues assigns, not the program id, which
           // travels separately as ProgramId.
           intent.PutExtra("IndexId", Selecteditem.Id.ToString());
           intent.PutExtra("ProgramId", Selecteditem.programItemId.ToString());
           intent.PutExtra("ActivityType", "ProgramTrack");
           intent.PutExtra("Title", Title_);
           intent.PutExtra("StartDate", StartDate);
           this.StartActivity(intent);
           this.OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.fadeout);
         }
         catch (Exception ex)
         {
           Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
         }
       };
        // Set on ProgramActivity only when all setup above succeeded; an exception earlier skips
        // it.
        ProgramActivity.isBackFromProgram = true;
      }
      catch (Exception ex)
      {
        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
      }
      isBack = false;
    }
    #endregion
    #region get program list by selected program by fill  
    /// <summary>
    /// Rebuilds TrackListItems from the local database. It keeps the event's programs whose Track
    /// equals the title exactly, optionally shifts their times into local time using the event's
    /// IANA zone, then keeps only those starting on the calendar day given by StartDate.
    /// </summary>
    public void SetValues()
    {
      try
      {
        listItems = (from item in (SQLClient.getInstance().GetProgramList(GlobleEventId))
                     where item.Track == Title_
                     select item).ToList();
        var menu = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
        // Conversion must come before the day filter: a session whose converted start crosses
        // midnight, e.g. 23:30 becoming 01:30, is matched against the next day.
        if (Utils.ShowProgramsInLocalTimeZone)
        {
          for (int i = 0; i < listItems.Count; i++)
          {
            listItems[i].StartDate = TimeZoneHelper.GetLocalDateTime(listItems[i].StartDate, menu.TimeZoneIanaName);
            listItems[i].EndDate = TimeZoneHelper.GetLocalDateTime(listItems[i].EndDate, menu.TimeZoneIanaName);
          }
        }
        listItems = (from item in listItems
                     where item.StartDate.Date == Convert.ToDateTime(StartDate).Date
                     select item).ToList();
        string dateString = "ddd dd MMM";
        if (listItems.Count > 0)
        {
          // The label uses the first remaining program's start; the format gives abbreviated
          // weekday, two-digit day and abbreviated month.
          lblDate.Text = listItems[0].StartDate.ToString(dateString);
          // Cleared before refilling so that repeated resumes do not duplicate rows.
          TrackListItems.Clear();
          // Ids run 1, 2, 3 and so on in list order, and they are what a row click sends as
          // IndexId.
          var itemIdCounter = 1;
          for (int i = 0; i < listItems.Count; i++)
          {
            TrackListItems.Add(new TrackItems
            {
              programItemId = listItems[i].programItemId,
              Id = itemIdCounter,
              eventId = listItems[i].eventId,
              myProgramStatus = listItems[i].MyProgram,
              Title = listItems[i].Title,
              StartDate = listItems[i].StartDate,
              EndDate = listItems[i].EndDate,
              Description = listItems[i].Description,
              MainMediaUrl = listItems[i].MainMediaUrl,
              Location = listItems[i].Location,
              Longitude = listItems[i].Longitude,
              Latitude = listItems[i].Latitude,
              City = listItems[i].City,
              Address = listItems[i].Address,
              HideEndTimeDuration = listItems[i].HideEndTimeDuration
            });
            itemIdCounter = itemIdCounter + 1;
          }
          //Bind Adapter  
          adapter = new TrackItemAdapter(this, TrackListItems, EvendIdString);
          TrackListview.Adapter = adapter;
          adapter.NotifyDataSetChanged();
          if (adapter.IsEmpty)
          {
            TrackListview.Visibility = ViewStates.Gone;
          }
        }
        else
        {
          TrackListview.Visibility = ViewStates.Gone;
        }
      }
      catch (Exception ex)
      {
        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
      }
    }
    #region Onresume  
    /// <summary>
    /// Skips the reload when isBack is set; otherwise it rebuilds the list and scrolls back to the
    /// row saved by the last click.
    /// </summary>
    protected override void OnResume()
    {
      base.OnResume();
      if (isBack == false)
      {
        SetValues();
        // Must follow SetValues, because assigning a new adapter resets the list's scroll
        // position.
        TrackListview.SetSelectionFromTop(index, top);
      }
      isBack = false;
    }
    #endregion
    #endregion
    #region onBackpress event  
    /// <summary>
    /// Closes the screen with a slide-right transition in place of the default one.
    /// </summary>
    public override void OnBackPressed()
    {
      Finish();
      OverridePendingTransition(Resource.Animation.push_right_in, Resource.Animation.push_right_out);
    }
    #endregion

    /// <summary>
    /// Wraps the base context before the activity uses it, so the capped font scale applies to
    /// every resource this activity loads.
    /// </summary>
    protected override void AttachBaseContext(Context @base)
    {
      base.AttachBaseContext(useCustomConfig(@base));
    }

    /// <summary>
    /// Returns a context whose font scale is capped: at Util.TabFontScaleFactor on a tablet and at
    /// Util.MobileThresholdScaleFactor on other devices. A scale at or under the cap keeps the
    /// current configuration.
    /// </summary>
    private Context useCustomConfig(Context context)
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
      else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
      {
        Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
        configuration.FontScale = Util.MobileThresholdScaleFactor;

        return context.CreateConfigurationContext(configuration);
      }

      return context.CreateConfigurationContext(context.Resources.Configuration);
    }

    /// <summary>
    /// Extra cap for tablets below API 24. A system scale above 1.5 is set to 1.5 and ScaledDensity
    /// is recomputed as scale times density (e.g. density 2.0 gives 3.0), then the configuration is
    /// pushed to the base context's resources.
    /// </summary>
    void SetTabletFontScaling()
    {
      Android.Content.Res.Configuration configuration = Resources.Configuration;

      float configurationScale = Resources.Configuration.FontScale;

      if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && configurationScale > 1.5f)
      {
        configuration.FontScale = 1.5f;
        DisplayMetrics metrics = Resources.DisplayMetrics;
        this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
        metrics.ScaledDensity = configuration.FontScale * metrics.Density;
        this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
      }
    }
  }
}
