/*
 * Shows one event's participants as swipeable detail pages, opened at the participant whose id
 * arrives in the launching intent. OnCreate reads the app id, event id and auth token from secure
 * storage and loads the participant list from the local SQL store. It finds the page index of the
 * requested participant and wires the top bar. The add-contact button reads the participant on the
 * pager's current page. AttachBaseContext caps the system font scale before any layout is
 * inflated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.HelperClasses;
using EventApp.Models;
using System.IO;
using System.Net;
using Android.Content.PM;
using Android.Content;
using Android.Provider;

namespace EventApp
{
    [Activity(Label = "ParticipantDetails", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ParticipantDetailsSlideActivity : FragmentActivity
    {
        public ParticipantFragmentAdapter _fragmentAdapter;
        public ViewPager _viewPager;
        /// <summary>
        /// Participants in page order; both the start-index search and the add-contact lookup index
        /// into this list, so the two must stay in the same order.
        /// </summary>
        List<Participants> listItems = new List<Participants>();
        private string ParticipantId;
        private String IndexId;
        private string SlideType;
        private RelativeLayout RelativeTopNav;
        private TextView txtBackIcon;
        private TextView ProgramImgTitle;
        private TextView txtAddContact;


        private int GlobleEventId;
        private string AuthToken = string.Empty;
        private string comeFrom;
        private int AppId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.ProgramImageSlideView);
            Util.StatusBarColor(this);
            // Each .Result blocks the calling thread, here the UI thread, until secure storage
            // answers.
            AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            var globleEventIdString = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
            // Convert.ToInt32 turns a null string into 0, so a missing stored event id queries
            // event 0 instead of throwing.
            GlobleEventId = Convert.ToInt32(globleEventIdString);

            AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

            try
            {
                ParticipantId = Intent.GetStringExtra("ParticipantId");
                SlideType = Intent.GetStringExtra("SlideType");
                comeFrom = Intent.GetStringExtra("comeFrom");
                // The favourites flag is read from ParticipantActivity's static state, so this
                // list matches whichever view (all or favourites) the user came from.
                listItems = SQLClient.getInstance().GetParticipants(GlobleEventId, ParticipantActivity.isFavouritesOpen);

                // From a feed click the list is cut down to the one matching participant, leaving
                // a single page; int.Parse throws if ParticipantId is missing or not numeric,
                // which the outer catch absorbs.
                if (!string.IsNullOrEmpty(comeFrom) && comeFrom == "Feedclick") {
                    listItems =  SQLClient.getInstance().GetParticipants(GlobleEventId, false).Where(x => x.ParticipantId == int.Parse(ParticipantId)).ToList();
                 }

                // Finds the page index of the requested id, e.g. ids [5, 9, 12] with ParticipantId
                // "9" give IndexId "1"; with duplicate ids the last match wins, and with no match
                // IndexId stays null.
                int count = 0;
                for (int i = 0; i < listItems.Count; i++)
                {
                    if (listItems[i].ParticipantId.ToString() == ParticipantId)
                    {
                        IndexId = count.ToString();
                    }
                    count++;
                }

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtAddContact = FindViewById<TextView>(Resource.Id.txtAddContact);
                ProgramImgTitle = FindViewById<TextView>(Resource.Id.ProgramImgTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);

                txtBackIcon.Text = "\uf104";
                txtAddContact.Text = "\uf067";

                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                txtAddContact.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtAddContact.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                ProgramImgTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                ProgramImgTitle.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Bold);

                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };

                // Builds a system insert-contact intent prefilled from the stored record of the
                // participant on the currently visible page, not necessarily the one the screen
                // opened with.
                txtAddContact.Click += delegate {
                    var tmp_particiapnt = SQLClient.getInstance().GetItemFromParticipantList(listItems[_viewPager.CurrentItem].ParticipantId, GlobleEventId);
                    Intent contactIntent = new Intent(Intent.ActionInsert, ContactsContract.Contacts.ContentUri);
                    contactIntent.SetType(ContactsContract.Contacts.ContentType);
                    contactIntent
                        .PutExtra(ContactsContract.Intents.Insert.Name, tmp_particiapnt.FirstName + " " + tmp_particiapnt.LastName)
                        .PutExtra(ContactsContract.Intents.Insert.Phone, tmp_particiapnt.Phone)
                        .PutExtra(ContactsContract.Intents.Insert.Email, tmp_particiapnt.Email);
                        // A non-blank Note takes precedence; otherwise the Notes field is sent,
                        // even if it is empty.
                        if (!string.IsNullOrWhiteSpace(tmp_particiapnt.Note))
                        {
                           contactIntent.PutExtra(ContactsContract.Intents.Insert.Notes, tmp_particiapnt.Note);
                        }
                        else
                        {
                           contactIntent.PutExtra(ContactsContract.Intents.Insert.Notes, tmp_particiapnt.Notes);
                        }
                    
                    // Hands the prefilled form to the contacts app, using request code 1.
                    this.StartActivityForResult(contactIntent, 1);
                   
                };
                _fragmentAdapter = new ParticipantFragmentAdapter(this.SupportFragmentManager, comeFrom, ParticipantId);
                _viewPager = (ViewPager)FindViewById(Resource.Id.pager);
                _viewPager.Adapter = _fragmentAdapter;
                // A null IndexId converts to 0, so an unmatched id opens the first page.
                _viewPager.SetCurrentItem(Convert.ToInt32(IndexId), true);

                int pId = int.Parse(ParticipantId);
                // Only the participant the screen opened with is tracked, not pages reached by
                // swiping.
                AnalyticsClient.Instance.TrackParticipantView(pId, AuthToken);
            }
            catch (Exception ex)
            {
                // Any failure during setup is only logged, so the activity can stay open with a
                // partly wired screen.
                System.Console.WriteLine("error message" + ex.Message);
            }
        }

        public override void OnBackPressed()
        {
            // OverridePendingTransition must follow Finish so the fade and slide apply to this
            // exit.
            Finish();
            OverridePendingTransition(Resource.Animation.anim_fade_in, Resource.Animation.anim_slide_out_right);
        }

        private static Stream GetStreamFromUrl(string url)
        {

            try
            {

                byte[] imageData = null;

                using (var wc = new System.Net.WebClient())
                    imageData = wc.DownloadData(url);

                return new MemoryStream(imageData);

            }
            catch (IOException ex)
            {
                System.Console.WriteLine("error message" + ex.Message);

                return null;
            }

        }

        /// <summary>
        /// The font-capped context has to be attached here, before resources are used, for the cap
        /// to reach every inflated view.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));

        }

        /// <summary>
        /// Caps the font scale at a tablet limit or a phone limit, chosen by Util.IsTablet. When
        /// the system scale is above the cap, a new Configuration holding only the capped scale is
        /// passed to CreateConfigurationContext.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            Android.Util.DisplayMetrics dm = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, dm))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(config);
                }

            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
                    config.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            // Within the cap, a context built from the unchanged current configuration is
            // returned.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
