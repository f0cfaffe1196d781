/*
 * Shows one participant's details in a fragment and lets the user add that participant to the
 * device contacts. On create it caps the font scale, inflates a shared container layout and styles
 * the top bar. It then reads the current app's stored event id and adds a participant fragment for
 * the id passed in the intent. The right top-bar icon looks up the participant by that id and
 * event and opens the system contact-insert screen prefilled with their details. Font scale is
 * capped twice: once when the base context is attached, and again in OnCreate on older tablets.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using EventApp.Models;
using System;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeaderBoardParticipantActivity : FragmentActivity{
        FrameLayout mFrmRoot;
        RelativeLayout RelativeTopNav;
        TextView txtBackIcon;
        TextView ProgramImgTitle;
        TextView txtAddContact;

        /// <summary>
        /// Set in OnCreate after the storage awaits and read by the add-contact click handler,
        /// which is attached only after this value is assigned.
        /// </summary>
        int GlobleEventId;

        /// <summary>
        /// Everything before the first await runs synchronously, so the layout is already inflated
        /// when the view lookups run after storage returns.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState){
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            SetTabletFontScaling();
            SetContentView(EventApp.Resource.Layout.MainContentLayout);
            Util.StatusBarColor(this);

            var appId = await HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();
            txtBackIcon = FindViewById<TextView>(EventApp.Resource.Id.txtBackIcon);
            txtAddContact = FindViewById<TextView>(EventApp.Resource.Id.txtRight);
            ProgramImgTitle = FindViewById<TextView>(EventApp.Resource.Id.ProgramImgTitle);
            RelativeTopNav = FindViewById<RelativeLayout>(EventApp.Resource.Id.top_bar);
            mFrmRoot = FindViewById<FrameLayout>(Resource.Id.fl_main_container);

            // A missing or empty extra becomes "0", which is passed both to the fragment and to
            // the database lookup on click.
            var ParticipantId = string.IsNullOrEmpty(Intent.GetStringExtra("ParticipantId")) ? ("0") : Intent.GetStringExtra("ParticipantId");

            var globleEventIdRaw = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(HelperClasses.AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            // A null stored value converts to 0, while a non-numeric string throws
            // FormatException.
            GlobleEventId = Convert.ToInt32(globleEventIdRaw);

            // These glyph strings render as icons only once the FontAwesome typeface is applied
            // below.
            txtBackIcon.Text = "\uf104";
            txtAddContact.Text = "\uf067";
            RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

            txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

            txtAddContact.SetTypeface(FontFactory.GetFontAwesome(this), Android.Graphics.TypefaceStyle.Normal);
            txtAddContact.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

            ProgramImgTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
            ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Normal);
            // This call replaces the previous typeface setting, so the title ends up bold.
            ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), Android.Graphics.TypefaceStyle.Bold);

            txtBackIcon.Click += delegate{ OnBackPressed(); };
            txtAddContact.Click += delegate{
                // The record is fetched at click time rather than in OnCreate, so it reflects the
                // database when the icon is tapped.
                Participants pariInfo = SQLClient.getInstance().GetItemFromParticipantList(Convert.ToInt32(ParticipantId), GlobleEventId);
                var intent = new Android.Content.Intent(Intent.ActionInsert, ContactsContract.Contacts.ContentUri);
                intent.SetType(ContactsContract.Contacts.ContentType);

                //Preparing the full name field from first and last name
                intent.PutExtra("name", pariInfo.FirstName + " " + pariInfo.LastName);
                intent.PutExtra("phone", pariInfo.Phone);
                intent.PutExtra("email", pariInfo.Email);
                // Note is preferred; Notes is used when Note is null, empty or whitespace.
                if (!string.IsNullOrWhiteSpace(pariInfo.Note))
                    intent.PutExtra("notes", pariInfo.Note);
                else
                    intent.PutExtra("notes", pariInfo.Notes);
                StartActivityForResult(intent, 1);
            };
            var fragment = new ParticipantFragment(ParticipantId);
            SupportFragmentManager.BeginTransaction()
                .Add(Resource.Id.fl_main_container, fragment, "Participant")
                .Commit();
        }

        void SetTabletFontScaling(){
            Android.Content.Res.Configuration configuration = Resources.Configuration;
            float scale = Resources.Configuration.FontScale;
            // Applies only below API 24, on tablets, above scale 1.5. For example, a scale of 2.0
            // with density 2.0 becomes FontScale 1.5 and ScaledDensity 1.5 × 2.0 = 3.0.
            if ((int)Android.OS.Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && scale > 1.5) {
                configuration.FontScale = 1.5f;
                global::Android.Util.DisplayMetrics metrics = Resources.DisplayMetrics;
                IWindowManager WindowManager = GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
                WindowManager.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
        }

        public override void OnBackPressed(){
            Finish();
            // The slide animation is set after Finish so it applies to this activity's exit.
            OverridePendingTransition(Resource.Animation.slide_center_to_right_swipe, Resource.Animation.slide_right_to_center_swipe);
        }
        protected override void AttachBaseContext(global::Android.Content.Context @base){
            // Wrapping the context here, before any resources are loaded, makes every later
            // resource lookup see the capped font scale.
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at TabFontScaleFactor and phones at MobileThresholdScaleFactor. When
        /// the scale is already at or below the cap, a context is built from its own unchanged
        /// configuration. The fresh Configuration objects carry only FontScale, so the other device
        /// settings are kept.
        /// </summary>
        global::Android.Content.Context useCustomConfig(global::Android.Content.Context context){
            global::Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, metrics)) {
                //Tablet UI fix
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor) {
                    var configuration1 = new global::Android.Content.Res.Configuration();
                    configuration1.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration1);
                }
            } else if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor) {
                var configuration2 = new global::Android.Content.Res.Configuration();
                configuration2.FontScale = Util.MobileThresholdScaleFactor;
                return context.CreateConfigurationContext(configuration2);
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
