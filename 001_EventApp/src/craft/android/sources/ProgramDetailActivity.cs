/*
 * Shows the detail screen for one program item. OnCreate reads the app id, auth token, event id
 * and event code from AndroidSecureStorage, loads the program row from SQLClient using the
 * "ProgramId" intent extra, then fills the views and hides every section that has no data. Media
 * rows are split into a normal list and a "360image" list. Linked custom categories are matched
 * against the local category list, and the list is fetched again through APIClient when the match
 * is incomplete. Click handlers toggle the my-program flag in SQLite and open the evaluation, map,
 * media, questions, category detail, virtual meeting and calendar flows. OnResume reloads the row,
 * OnRequestPermissionsResult continues the scanner or calendar flows after a permission prompt,
 * and AttachBaseContext caps the font scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using RenleDex.Forms.Pages;
using Plugin.Connectivity;
using Plugin.CurrentActivity;
using EventApp.HelperClasses;
using EventApp.Models;
using EventApp.Core.HelperClasses;

namespace EventApp
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProgramDetailActivity : FragmentActivity
    {
        List<Programs> itemDetail = new List<Programs>();
        /// <summary>
        /// Non-360 media for the program. It holds every media row until OnCreate moves the
        /// "360image" rows out into listItems360Images.
        /// </summary>
        List<ProgramMedia> listItemsImages = new List<ProgramMedia>();
        /// <summary>
        /// Media rows whose Type is exactly "360image". They appear in their own list and open in a
        /// separate viewer app instead of a gallery or video player.
        /// </summary>
        List<ProgramMedia> listItems360Images = new List<ProgramMedia>();
        /// <summary>
        /// Questions for this program, filled by InitialiseProgramQuestions. The question list's
        /// click handler indexes this list by row position, so its order must match the order the
        /// adapter was given.
        /// </summary>
        List<Core.Model.ProgramQuestion> listprogramquestions = new List<Core.Model.ProgramQuestion>();
        /// <summary>
        /// Category links for this program from SQLClient. Their CustomCategoryId values decide
        /// which categories appear in the related-information list.
        /// </summary>
        List<ProgramCustomCategories> LinkedProgramsItems = new List<ProgramCustomCategories>();

        List<LinkedProgramBaseClass> LinkItems = new List<LinkedProgramBaseClass>();

        TextView ProgramImgTitle, txtTime, txtDate;
        TextView programHeaderTitle, txtEventLocation, txtListImag, txtLinkedPrograms, txtBackIcon, txtEventAddress, txtEventAdd1, txtMap, txtProgramDesc, txtFavIcon, txtAddToMyProgram, txtEvaluation, txtEvaluationIcon, txtprogramquestions;
        ImageView imgBg, virtualmeeting_icon;
        View ViewMedia, ViewRelatedInformation, viewProgramquestions, ViewVirtualMeetings, view1, mViewEvaluation;
        LinearLayout linearMap, linearProgramDesc, linearAddressMain, linearMediaImages, LytAddToMyProgram, Lytevaluation, LytMyProgramEvalutionView, linearprogramquestions; RelativeLayout RelativeTopNav;
        RelativeLayout relativeInformation;
        /// <summary>
        /// Program row loaded by ProgramId. OnCreate loads it and OnResume reloads it, and the
        /// click handlers read it when they run, so they see the latest reload.
        /// </summary>
        Programs ProgramListItem;

        /// <summary>
        /// Start and end times of the program. They are converted to the device's local time before
        /// formatting when Utils.ShowProgramsInLocalTimeZone is set.
        /// </summary>
        DateTime startDateTime;
        DateTime endDateTime;
        NonScrollableListView LinkedProgramListView;
        Adapter.MediaListAdapter adapter;
        string day = string.Empty;
        string month = string.Empty;
        string title;
        string Address;
        string City;
        string Description;
        string StartDate;
        string FeaturedImageUrl;
        string Location;
        double Longitude;
        double Latitude;
        /// <summary>
        /// Parsed from the "ProgramId" string extra. Convert.ToInt32 turns a missing extra (null)
        /// into 0 and throws on non-numeric text, which lands in OnCreate's catch.
        /// </summary>
        int ProgramId;
        int GlobleEventId;
        /// <summary>
        /// Mirrors the my-program state: 0 means not added and 1 means added. Every toggle writes
        /// this value to SQLite through IsMyProgram.
        /// </summary>
        int swapMyProgram;
        /// <summary>
        /// Token for analytics and API calls. It is set in OnCreate after an await, so handlers
        /// that run before that point see null.
        /// </summary>
        string AuthToken;
        Adapter.ProgramQuestionListAdapter programQuestionListAdapter;
        /// <summary>
        /// Request code for the camera permission prompt. OnRequestPermissionsResult matches it to
        /// continue to the web-access scanner page.
        /// </summary>
        const int SCANNER_REQUEST = 7;
        /// <summary>
        /// Event code read from secure storage. When it is null or empty, the scanner page is
        /// opened with an empty EventCode.
        /// </summary>
        string privateEventCode;
        LinearLayout mLinBelowImage;
        TextView mTxtTitleBelow;
        private LinearLayout rootlinearvirtualmeetings;
        private LinearLayout linearvirtualmeetingLink;
        private TextView txtvirtualmeetinglink;
        private TextView txtvirtualmeetings;
        /// <summary>
        /// Categories shown in the related list, sorted by Name. OnListItemClick indexes this list
        /// by position, so it must stay the same list the adapter was built from.
        /// </summary>
        List<CustomCategories> intesectedCustomCategories = new List<CustomCategories>();
        private LinearLayout linearMediaImagesVr;
        private View ViewMediaVr;
        private TextView txtListImagVr;
        DateTime xStartDate;
        DateTime xEndDate;
        private Android.Widget.FrameLayout virtualMeetingfragment;
        /// <summary>
        /// Passed to GetProgramDuration so the duration text can omit the end time.
        /// </summary>
        bool programhideEndTimeDuration;
        TextView txt_program_addcalendaricon;
        /// <summary>
        /// Request code for the calendar permission. When the first result is granted,
        /// OnRequestPermissionsResult adds the program to the calendar.
        /// </summary>
        const int MEETING_REQUEST = 22;
        /// <summary>
        /// Runs as async void. Code after the first await resumes on the UI thread, and exceptions
        /// from any step inside the try end in one toast instead of crashing.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The window feature must be requested before SetContentView adds content, because
            // Android throws if a feature is requested after that.
            base.RequestWindowFeature(WindowFeatures.NoTitle);
            // Adjusts the font scale before the layout is inflated, so the inflated text sizes use
            // the capped scale.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.ProgramDetail_layout);
            Util.StatusBarColor(this);

            try
            {
                // Each secure-storage key is built from appId through GetFormattedAppString, so
                // the token, event id and event code are stored separately for each app id.
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                string eventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
                // Convert.ToInt32 returns 0 for a null string. Non-numeric text throws and jumps
                // to the catch toast, which skips all the view setup below.
                GlobleEventId = Convert.ToInt32(eventId);
                ProgramId = Convert.ToInt32(Intent.GetStringExtra("ProgramId"));
                // The row is loaded before the views are set up, because the visibility choices
                // and SetTextForVirtualMeetings below read its fields.
                ProgramListItem = SQLClient.getInstance().GetItemFromProgramList(ProgramId);
                privateEventCode = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode"));

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtbackicon);
                ProgramImgTitle = FindViewById<TextView>(Resource.Id.imgTitle);
                RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
                LytAddToMyProgram = FindViewById<LinearLayout>(Resource.Id.LytAddToMyProgram);
                Lytevaluation = FindViewById<LinearLayout>(Resource.Id.Lytevaluation);
                LytMyProgramEvalutionView = FindViewById<LinearLayout>(Resource.Id.LytMyProgramEvalutionView);
                txtFavIcon = FindViewById<TextView>(Resource.Id.txtFavIcon);
                // These icon glyphs render correctly only because the FontAwesome typeface is set
                // on the same views further down.
                txtFavIcon.Text = "\uf005";
                txtAddToMyProgram = FindViewById<TextView>(Resource.Id.txtAddToMyProgram);
                txtEvaluation = FindViewById<TextView>(Resource.Id.txtEvaluation);
                txtEvaluationIcon = FindViewById<TextView>(Resource.Id.txtEvaluationIcon);
                view1 = FindViewById<View>(Resource.Id.view1);
                mViewEvaluation = FindViewById<View>(Resource.Id.viewEvaluation);
                txtBackIcon.Text = "\uf104";
                txtEvaluationIcon.Text = "\uf118";
                // Color.ParseColor throws on a colour string it cannot parse, and that ends setup
                // through the outer catch.
                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));

                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                ProgramImgTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                ProgramImgTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                programHeaderTitle = FindViewById<TextView>(Resource.Id.programHeaderTitle);
                imgBg = FindViewById<ImageView>(Resource.Id.imgBg);
                txtTime = FindViewById<TextView>(Resource.Id.txtTime);
                txtEventLocation = FindViewById<TextView>(Resource.Id.txtEventLocation);
                txtEventAddress = FindViewById<TextView>(Resource.Id.txtEventAddress);
                txtEventAdd1 = FindViewById<TextView>(Resource.Id.txtEventAdd1);
                txtMap = FindViewById<TextView>(Resource.Id.txtMap);
                txtProgramDesc = FindViewById<TextView>(Resource.Id.txtProgramDesc);
                txtListImag = FindViewById<TextView>(Resource.Id.txtListImag);
                txtprogramquestions = FindViewById<TextView>(Resource.Id.txtprogramquestions);
                txtLinkedPrograms = FindViewById<TextView>(Resource.Id.txtLinkedPrograms);
                LinkedProgramListView = FindViewById<NonScrollableListView>(Resource.Id.LinkedProgramListView);
                txtListImagVr = FindViewById<TextView>(Resource.Id.txtListImagVr);
                linearMap = FindViewById<LinearLayout>(Resource.Id.linearMap);
                linearProgramDesc = FindViewById<LinearLayout>(Resource.Id.linearProgramDesc);
                linearAddressMain = FindViewById<LinearLayout>(Resource.Id.linearAddressMain);
                linearprogramquestions = FindViewById<LinearLayout>(Resource.Id.linearprogramquestions);
                linearMediaImages = FindViewById<LinearLayout>(Resource.Id.linearMediaImages);
                linearMediaImagesVr = FindViewById<LinearLayout>(Resource.Id.linearMediaImagesVr);
                ViewMedia = FindViewById<View>(Resource.Id.ViewMedia);
                ViewMediaVr = FindViewById<View>(Resource.Id.ViewMediaVr);
                viewProgramquestions = FindViewById<View>(Resource.Id.viewprogramquestions);
                ViewRelatedInformation = FindViewById<View>(Resource.Id.ViewRelatedInformation);
                relativeInformation = FindViewById<RelativeLayout>(Resource.Id.relativeInformation);
                mLinBelowImage = FindViewById<LinearLayout>(Resource.Id.linBelowImage);
                mTxtTitleBelow = FindViewById<TextView>(Resource.Id.txtTitleBelow);
                virtualMeetingfragment = FindViewById<FrameLayout>(Resource.Id.virtualMeetingfragment);
                rootlinearvirtualmeetings = FindViewById<LinearLayout>(Resource.Id.rootlinearvirtualmeetings);
                linearvirtualmeetingLink = FindViewById<LinearLayout>(Resource.Id.linearvirtualmeetingLink);
                txtvirtualmeetinglink = FindViewById<TextView>(Resource.Id.txtvirtualmeetinglink);
                txtvirtualmeetings = FindViewById<TextView>(Resource.Id.txtvirtualmeetings);
                virtualmeeting_icon = FindViewById<ImageView>(Resource.Id.virtualmeeting_icon);
                ViewVirtualMeetings = FindViewById<View>(Resource.Id.viewvirtualmeeting);
                // These three calls must stay after the virtual-meeting views are found and after
                // ProgramListItem is loaded, because they touch those views and read MeetingType.
                SetTypfaceforVirtualMeetings();
                SetTextForVirtualMeetings();
                HandleClicksForVirtualMeetings();

                programHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
				mTxtTitleBelow.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
				txtFavIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtAddToMyProgram.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtTime.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtEventLocation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtEventAddress.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtEventAdd1.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtMap.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtProgramDesc.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtprogramquestions.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtListImag.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtLinkedPrograms.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtListImagVr.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtEvaluationIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtEvaluation.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                txt_program_addcalendaricon = FindViewById<TextView>(Resource.Id.txt_program_addcalendaricon);
                txt_program_addcalendaricon.Text = "\uf271";
                txt_program_addcalendaricon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txt_program_addcalendaricon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                // The calendar icon is shown only when the app-wide
                // Utils.EnableAddProgramToCalendar setting is on. Its click handler is attached
                // further down either way.
                if (Utils.EnableAddProgramToCalendar)
                    txt_program_addcalendaricon.Visibility = ViewStates.Visible;
                else
                    txt_program_addcalendaricon.Visibility = ViewStates.Gone;

                // The map row starts hidden. It is shown later only when both coordinates are
                // non-zero.
                linearMap.Visibility = ViewStates.Gone;
                // Picks where the title appears. When ShowFeatureImageBelowTitle is true, the
                // title goes in the block below the image; otherwise it is overlaid on the header.
                if(ProgramListItem.ShowFeatureImageBelowTitle == true)
                {
                    programHeaderTitle.Visibility = ViewStates.Gone;
                    mLinBelowImage.Visibility = ViewStates.Visible;
                }
                else
                {
                    programHeaderTitle.Visibility = ViewStates.Visible;
                    mLinBelowImage.Visibility = ViewStates.Gone;
                }


                // Starts every display field empty or zero, so the checks below hide their
                // sections when the program row is missing.
                title = string.Empty;
                Address = string.Empty;
                City = string.Empty;
                Description = string.Empty;
                StartDate = string.Empty;
                FeaturedImageUrl = string.Empty;
                Location = string.Empty;
                Longitude = 0;
                Latitude = 0;

                // A full-width weight-1 parameter. Whichever action button is left alone in the
                // bottom row is given it, so that button fills the row.
                LinearLayout.LayoutParams parameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                parameters.Weight = 1;
				if (Utils.EnableMyProgram)
				{
					LytAddToMyProgram.Visibility = ViewStates.Visible;

					// MyProgram 0 shows the grey icon and the add text. Any other value shows the
					// highlighted icon and the remove text. swapMyProgram is set to match either
					// way.
					if (ProgramListItem.MyProgram == 0)
					{
						txtFavIcon.SetTextColor(Color.ParseColor("#616161"));
						txtAddToMyProgram.Text = Resources.GetString(Resource.String.addtomyprogramtext);
						swapMyProgram = 0;
					}
					else
					{
						txtFavIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.topNavBackgroundColor));
						txtAddToMyProgram.Text = Resources.GetString(Resource.String.removefrommyprogramtext);
						swapMyProgram = 1;
					}
				}
				else
				{
					// With my-program turned off, evaluation takes the whole row. The EQIDs check
					// below may still hide it.
					LytAddToMyProgram.Visibility = ViewStates.Gone;
					Lytevaluation.Visibility = ViewStates.Visible;
					Lytevaluation.LayoutParameters = parameters;
				}


                // The action row and its two dividers disappear only when both buttons would be
                // hidden, that is when my-program is off and EQIDs is empty.
                if(!Utils.EnableMyProgram && string.IsNullOrEmpty(ProgramListItem.EQIDs))
                {
                    view1.Visibility = ViewStates.Gone;
                    mViewEvaluation.Visibility = ViewStates.Gone;
                    LytMyProgramEvalutionView.Visibility = ViewStates.Gone;
                }
                else
                {
                    view1.Visibility = ViewStates.Visible;
                    mViewEvaluation.Visibility = ViewStates.Visible;
                    LytMyProgramEvalutionView.Visibility = ViewStates.Visible;
                }
                // For example, with my-program on and EQIDs empty, evaluation is hidden and the
                // add button is stretched. With my-program off and EQIDs set to "1,2", evaluation
                // stays visible and full width from the branch above.
                if (string.IsNullOrEmpty(ProgramListItem.EQIDs))
                {
                    Lytevaluation.Visibility = ViewStates.Gone;
                    LytAddToMyProgram.LayoutParameters = parameters;
                }
                else
                {
                    Lytevaluation.Visibility = ViewStates.Visible;
                }

                // The evaluation icon uses the full colour once IsEvaluated is true and the light
                // colour otherwise. OnResume repeats this so a finished evaluation shows up after
                // returning.
                if (ProgramListItem.IsEvaluated == true)
                {
                    txtEvaluationIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.topNavBackgroundColor));
                }
                else
                {
                    txtEvaluationIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.topNavBackgroundColorLight));
                }

                // EvaluationActivity receives EQIDs, programItemId and eventId, read from
                // ProgramListItem when the tap happens.
                Lytevaluation.Click += (sender, e) =>
                {
                    Intent intent = new Intent(this, typeof(EvaluationActivity));
                    Bundle extras = new Bundle();
                    extras.PutString("EQIDs", ProgramListItem.EQIDs);
                    extras.PutInt("programItemId", ProgramListItem.programItemId);
                    extras.PutInt("eventId", ProgramListItem.eventId);
                    intent.PutExtras(extras);
                    StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                };

				// Each tap flips swapMyProgram and updates the text and icon colour first. It then
				// writes the new flag to SQLite, sends the matching analytics event and announces
				// a toast. The database write uses programItemId, while analytics uses ProgramId.
				LytAddToMyProgram.Click += (sender, e) =>
				{
					if (swapMyProgram == 0)
					{
						swapMyProgram = 1;
						txtAddToMyProgram.Text = Resources.GetString(Resource.String.removefrommyprogramtext);
						txtFavIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.topNavBackgroundColor));
						SQLClient.getInstance().IsMyProgram(ProgramListItem.programItemId, swapMyProgram, GlobleEventId);
						Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackAddToMyProgram(ProgramId, AuthToken);
						Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.toastaddtomyprogram));
					}
					else
					{
						swapMyProgram = 0;
						txtAddToMyProgram.Text = Resources.GetString(Resource.String.addtomyprogramtext);
						txtFavIcon.SetTextColor(Color.ParseColor("#616161"));
						SQLClient.getInstance().IsMyProgram(ProgramListItem.programItemId, swapMyProgram, GlobleEventId);
						Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackRemoveFromMyProgram(ProgramId, AuthToken);
						Util.AnnounceTheEvent(this, Resources.GetString(Resource.String.toastremovefrommyprogram));
					}
				};

				// Copies the row into fields that the map click handler and the display code below
				// read. The times are copied too, so they can be converted to local time.
				if (ProgramListItem != null)
                {
                    title = ProgramListItem.Title;
                    Address = ProgramListItem.Address;
                    City = ProgramListItem.City;
                    Description = ProgramListItem.Description;
                    StartDate = ProgramListItem.StartDate.ToString();
                    FeaturedImageUrl = ProgramListItem.FeaturedImageUrl;
                    Location = ProgramListItem.Location;
                    Longitude = ProgramListItem.Longitude;
                    Latitude = ProgramListItem.Latitude;
                    startDateTime = ProgramListItem.StartDate;
                    endDateTime = ProgramListItem.EndDate;
                    programhideEndTimeDuration = ProgramListItem.HideEndTimeDuration;
                }
                else
                {
                    // With no row, only a toast is shown. The display fields keep the empty and
                    // zero values set above.
                    Toast.MakeText(this, Resources.GetString(Resource.String.nodataavailable), ToastLength.Short).Show();
                }

                // The 360 rows are copied into their own list before RemoveAll runs. Reversing
                // these two steps would leave the 360 list empty.
                listItemsImages = SQLClient.getInstance().GetProgramMedia(ProgramId, GlobleEventId);
                listItems360Images.Clear();
                listItems360Images.AddRange(listItemsImages.Where(x => x.Type == "360image"));
                listItemsImages.RemoveAll(x => x.Type == "360image");
                LinkedProgramsItems = SQLClient.getInstance().GetProgramCustomCategories(ProgramId, GlobleEventId);
                // Loads the questions section from ProgramListItem.PQIDs before the media lists
                // are built.
                InitialiseProgramQuestions();

                // Parallel arrays indexed by row position. The click handler reads them with
                // args.Position, which matches the order in which listItems was filled.
                string[] images = new string[listItemsImages.Count];
                string[] originalUrl = new string[listItemsImages.Count];
                bool[] IsImage = new bool[listItemsImages.Count];
                bool[] IsVideo = new bool[listItemsImages.Count];

                List<string> listItems = new List<string>();

                if (listItemsImages.Count > 0)
                {
                    for (int index = 0; index < listItemsImages.Count; index++)
                    {
                        images[index] = listItemsImages[index].ThumbUrl;
                        originalUrl[index] = listItemsImages[index].Url;
                        IsImage[index] = listItemsImages[index].IsImage;
                        IsVideo[index] = listItemsImages[index].IsVideo;
                        listItems.Add(listItemsImages[index].Title);
                    }

                    var listView = this.FindViewById<NonScrollableListView>(Resource.Id.ListImages);
                    // The adapter gets the titles, the thumbnail URLs and the event id string read
                    // from secure storage.
                    listView.Adapter = new Adapter.MediaListAdapter(this, listItems, images.ToList<string>(), eventId);
                    listView.ItemClick += delegate (object sender, Android.Widget.AdapterView.ItemClickEventArgs args)
                    {
                        // A tap on an image or a video opens the full URL with ActionView and a
                        // wildcard MIME type, so any installed app that handles that type can show
                        // it. A row that is neither opens nothing, but the slide transition still
                        // runs.
                        if (IsImage[args.Position])
                        {
                            Intent intent = new Intent(Intent.ActionView); //Open Image in Gallery
                            Android.Net.Uri uri = Android.Net.Uri.Parse(originalUrl[args.Position]);
                            intent.SetDataAndType(uri, "image/*");
                            StartActivity(intent);
                        }
                        else if (IsVideo[args.Position])
                        {
                            Intent intent = new Intent(Intent.ActionView);
                            Android.Net.Uri uri = Android.Net.Uri.Parse(originalUrl[args.Position]);
                            intent.SetDataAndType(uri, "video/*");
                            StartActivity(intent);
                        }
                        OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                    };
                }
                else
                {
                    linearMediaImages.Visibility = ViewStates.Gone;
                    ViewMedia.Visibility = ViewStates.Gone;
                }
                // Same pattern for the 360 list: titles and full URLs are collected by position
                // for the click handler.
                string[] images360 = new string[listItems360Images.Count];
                string[] originalUrlVr = new string[listItems360Images.Count];
                List<string> listItemsVr = new List<string>();
                listItemsVr.Clear();
                if (listItems360Images.Count > 0)
                {
                    for (int index = 0; index < listItems360Images.Count; index++)
                    {
                        images360[index] = listItems360Images[index].ThumbUrl;
                        originalUrlVr[index] = listItems360Images[index].Url;
                        listItemsVr.Add(listItems360Images[index].Title);
                    }

                    var listView360 = this.FindViewById<NonScrollableListView>(Resource.Id.ListImagesvr);
                    if (listView360 != null)
                    {
                        listView360.Adapter = new Adapter.MediaListAdapter(this, listItemsVr, originalUrlVr.ToList<string>(), eventId);
                        listView360.ItemClick += delegate (object sender, Android.Widget.AdapterView.ItemClickEventArgs args)
                        {
                            // The viewer is a separate app addressed by its package name. The
                            // intent action is that name plus ".IvokingActivity", and the URL to
                            // show goes in the "toShow" extra.
                            string vrPackageName = "com.ixdetra.renledexpanoviewer";

                            Intent intent = new Intent(vrPackageName + ".IvokingActivity");
                            string absPath = originalUrlVr[args.Position];
                            intent.PutExtra("toShow", absPath);
                            intent.SetType("text/plain");

                            try
                            {
                                // QueryIntentActivities with MatchDefaultOnly checks whether any
                                // installed app accepts the intent. With zero matches, a dialog
                                // offers to install the viewer instead of starting the intent.
                                if (PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly).Count > 0)
                                {
                                    this.StartActivityForResult(intent, 1);
                                }
                                else
                                {
                                    var alertDialog = new AlertDialog.Builder(this).Create();
                                    alertDialog.SetTitle("Info");
                                    alertDialog.SetMessage(this.GetString(Resource.String.downloaddialogcontent));
                                    alertDialog.SetButton3(this.GetString(Resource.String.cancel), (s, ev) =>
                                    {
                                        alertDialog.Dismiss();
                                    });
                                    alertDialog.SetButton(this.GetString(Resource.String.ok), (s, ev) =>
                                    {
                                        try
                                        {
                                            // The market: scheme opens an installed store app. If
                                            // none can handle it, ActivityNotFoundException
                                            // triggers the https store page as a fallback.
                                            this.StartActivityForResult(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + vrPackageName)), 1);
                                        }
                                        catch (Android.Content.ActivityNotFoundException)
                                        {
                                            this.StartActivityForResult(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + vrPackageName)), 1);
                                        }
                                    });
                                    alertDialog.Show();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any other failure while starting the viewer is only logged, and
                                // the transition below still runs.
                                Android.Util.Log.Error("Vr Viewer App", ex.Message);
                            }
                            OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                        };
                    }
                    else
                    {
                        // Reached only when the layout has no ListImagesvr view even though 360
                        // media exists.
                        var alertDialog = new AlertDialog.Builder(this).Create();
                        alertDialog.SetTitle("Info");
                        alertDialog.SetMessage("Missing UI elements!");
                        alertDialog.SetButton2(this.GetString(Resource.String.ok), (s, ev) =>
                        {
                            alertDialog.Dismiss();
                        });
                        alertDialog.Show();
                    }
                }
                else
                {
                    linearMediaImagesVr.Visibility = ViewStates.Gone;
                    ViewMediaVr.Visibility = ViewStates.Gone;
                }

                // Builds the related-information list from the program's category links, or hides
                // the list, its heading and its divider when there are none.
                if (LinkedProgramsItems.Count > 0)
                {
                    for (int index = 0; index < LinkedProgramsItems.Count; index++)
                    {
                        LinkItems.Add(new LinkedProgramBaseClass { Id = LinkedProgramsItems[index].CustomCategoryId, LinkedProgramTitle = LinkedProgramsItems[index].Title });
                    }

                    List<CustomCategories> categories = SQLClient.getInstance().GetCustomCategoryList(GlobleEventId);
                    List<int> InformationIds = LinkedProgramsItems.Select(x => x.CustomCategoryId).ToList();

                    // Keeps the local categories whose customCategoryItemId appears among the link
                    // ids, sorted by Name. For example, links 3 and 7 with only category 3 stored
                    // locally give one match.
                    intesectedCustomCategories = categories
                        .Where(x => InformationIds
                        .Contains(x.customCategoryItemId))
                        .OrderBy(x => x.Name)
                        .ToList();

                    // Any shortfall triggers a refetch. In the example, 1 match against 2 link ids
                    // differs, so the API is called. The counts can also differ when
                    // InformationIds repeats an id.
                    if (intesectedCustomCategories == null || intesectedCustomCategories.Count == 0 || intesectedCustomCategories.Count != InformationIds.Count)
                    {
                        // ActiveNetworkInfo is null when there is no active network, which sends
                        // the code to the no-connection toast.
                        NetworkInfo networkInfo = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo; //Call Api whenver data not available

                        if (networkInfo != null && networkInfo.IsConnected)
                        {
                            // This local AuthToken shadows the field and re-reads the same
                            // secure-storage key.
                            string AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));

                            // Only a response equal to "success" leads to rereading the local
                            // category list and rebuilding the intersection. Any other response
                            // only shows a toast.
                            var response = (await APIClient.getInstance().GetCustomCategories(AuthToken, GlobleEventId));
                            if (response == "success")
                            {
                                categories = SQLClient.getInstance().GetCustomCategoryList(GlobleEventId);
                                InformationIds = LinkedProgramsItems.Select(x => x.CustomCategoryId).ToList();

                                intesectedCustomCategories = categories
                                    .Where(x => InformationIds
                                    .Contains(x.customCategoryItemId))
                                    .OrderBy(x => x.Name)
                                    .ToList();
                            }
                            else
                            {
                                Toast.MakeText(this, Resources.GetString(Resource.String.cannotloaddata), ToastLength.Short).Show();
                            }
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.checkinternetconnection), ToastLength.Short).Show();
                        }
                    }
                    // The adapter is given the names and icon URLs. After a failed or skipped
                    // refetch, it shows whatever partial intersection was found, which may be
                    // empty.
                    LinkedProgramListView.Adapter = new Adapter.MediaListAdapter(this,
                        intesectedCustomCategories.Select(x => x.Name).ToList(),
                        intesectedCustomCategories.Select(x => x.IconUrl).ToList(),
                        eventId);
                    // OnListItemClick indexes intesectedCustomCategories, the same list this
                    // adapter was built from.
                    LinkedProgramListView.ItemClick += OnListItemClick;
                }
                else
                {
                    LinkedProgramListView.Visibility = ViewStates.Gone;
                    txtLinkedPrograms.Visibility = ViewStates.Gone;
                    ViewRelatedInformation.Visibility = ViewStates.Gone;
                }

                // The location line is shown only when Location has text.
                if (string.IsNullOrEmpty(Location))
                {
                    txtEventLocation.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtEventLocation.Visibility = ViewStates.Visible;
                    txtEventLocation.Text = Location;
                }

                // The address block is hidden only when both Address and City are empty. If just
                // one is empty, its line is shown with empty text.
                if (string.IsNullOrEmpty(City) && string.IsNullOrEmpty(Address))
                {
                    linearAddressMain.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtEventAddress.Text = Address;
                    txtEventAdd1.Text = City;
                    linearAddressMain.Visibility = ViewStates.Visible;
                }

                // The coordinates are compared by their string form, and 0 formats as "0". So a
                // missing coordinate means exactly zero, and either one being zero hides the map.
                if (Latitude.ToString() != "0" && Longitude.ToString() != "0")
                {
                    linearMap.Visibility = ViewStates.Visible;
                    // MapActivity receives the coordinates, the address and the title from the
                    // fields when the tap happens.
                    linearMap.Click += (sender, e) =>
                    {
                        Intent intent = new Intent(this, typeof(MapActivity));
                        Bundle extras = new Bundle();
                        extras.PutDouble("Longitude", Longitude);
                        extras.PutDouble("Latitude", Latitude);
                        extras.PutString("Address", Address);
                        extras.PutString("Title", title);
                        intent.PutExtras(extras);
                        StartActivity(intent);
                        this.OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                    };
                }
                else
                {
                    linearMap.Visibility = ViewStates.Gone;
                }
                imgBg.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));

                // Converts both times from the event's zone using the TimeZoneIanaName of the
                // event row for GlobleEventId.
                if (Utils.ShowProgramsInLocalTimeZone)
                {
                    var eventitem = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
                    startDateTime = TimeZoneHelper.GetLocalDateTime(startDateTime, eventitem.TimeZoneIanaName);
                    endDateTime = TimeZoneHelper.GetLocalDateTime(endDateTime, eventitem.TimeZoneIanaName);
                }
                // If the duration text is empty or whitespace, txtTime keeps whatever text the
                // layout gave it.
                string strTime = ProgramDurationLocalization.GetProgramDuration(this, startDateTime, endDateTime, programhideEndTimeDuration);

                if (!String.IsNullOrWhiteSpace(strTime))
                {
                    txtTime.Text = strTime;
                }

                txtProgramDesc.Text = string.Empty;
                programHeaderTitle.Text = string.Empty;

                string FinalHTML = string.Empty;

                if (!string.IsNullOrEmpty(Description)) //Set Program Description
                {
                    // The description is rendered as HTML, where raw newlines collapse, so "\r\n"
                    // pairs become <br>. A lone "\n" is not replaced.
                    FinalHTML = Description.Replace("\r\n", "<br>");

                    // Phone numbers and emails are marked before the HTML is set.
                    // LinkMovementMethod then makes the resulting links respond to taps.
                    Util.SetTextViewHTML(txtProgramDesc, this, Utils.MarkPhoneAndEmails(FinalHTML));

                    txtProgramDesc.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                }
                else
                {
                    linearProgramDesc.Visibility = ViewStates.Gone;
                }

                // The title is parsed as HTML into both title views. Only the one chosen earlier
                // by ShowFeatureImageBelowTitle is visible.
                programHeaderTitle.SetText(Html.FromHtml(title), TextView.BufferType.Spannable);
                mTxtTitleBelow.SetText(Html.FromHtml(title), TextView.BufferType.Spannable);

                // Without a featured image, the header uses the nav background colour and the
                // title uses the nav foreground colour. With an image, the title turns white with
                // a black shadow so it stays readable over the picture.
                if (string.IsNullOrEmpty(FeaturedImageUrl)) //Set Heading Image
                {
                    imgBg.Visibility = ViewStates.Gone;
                    relativeInformation.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                    programHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }
                else
                {
                    imgBg.Visibility = ViewStates.Visible;
                    programHeaderTitle.SetShadowLayer(3f, 1f, 1f, Color.Black);
                    programHeaderTitle.SetTextColor(Android.Graphics.Color.White);
                    relativeInformation.SetBackgroundColor(Color.ParseColor(Utils.topNavForegroundColor));

                    if (string.IsNullOrEmpty(FeaturedImageUrl))
                    {
                        imgBg.SetImageResource(Resource.Drawable.eventdefaultimage);
                    }
                    else
                    {
                        // Loads the image through the cached image loader and shows the default
                        // event image until the download finishes.
                        MyApp.picassoWithCache.Load(FeaturedImageUrl)
                        .Placeholder(Resource.Drawable.eventdefaultimage)
                        .Into(imgBg);
                    }
                }

                // Sets the header height to the screen width times Utils.ProgramImageAspectRatio.
                // For example, 1080 px × 0.5 gives 540 px; Convert.ToInt32 rounds a fractional
                // result to the nearest integer.
                ViewGroup.LayoutParams layoutParams = relativeInformation.LayoutParameters;
                int width = this.Resources.DisplayMetrics.WidthPixels;
                layoutParams.Height = Convert.ToInt32(width * Utils.ProgramImageAspectRatio);
                relativeInformation.LayoutParameters = layoutParams;

                // The back icon reuses OnBackPressed, so it gets the same slide-out animation as
                // the system back action.
                txtBackIcon.Click += (sender, e) => OnBackPressed();
                // A program view is tracked once each time the activity is created, not on every
                // resume.
                Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackProgramView(ProgramId, AuthToken);

                // Resets the static isBackFromProgram flag on ProgramActivity each time this
                // screen is created.
                ProgramActivity.isBackFromProgram = false;

                // The virtual meeting block and its divider appear only when VirtualMeetingType
                // has text. The icon and labels were already set by SetTextForVirtualMeetings.
                if (!string.IsNullOrEmpty(ProgramListItem.VirtualMeetingType)) //Virtual Meeting
                {
                    rootlinearvirtualmeetings.Visibility = ViewStates.Visible;
                    ViewVirtualMeetings.Visibility = ViewStates.Visible;
                }
                else
                {
                    rootlinearvirtualmeetings.Visibility = ViewStates.Gone;
                    ViewVirtualMeetings.Visibility = ViewStates.Gone;
                }

                // Asks for confirmation before exporting to the calendar. Any exception thrown by
                // AddEventoCalendar is swallowed, so a failure shows nothing.
                txt_program_addcalendaricon.Click += (sender, e) =>
                {
                    var alertDialog = new AlertDialog.Builder(this).Create();
                    alertDialog.SetTitle("");
                    alertDialog.SetMessage("Add program to calendar");
                    alertDialog.SetButton3(GetString(Resource.String.cancel), (s, ev) =>
                    {
                        alertDialog.Dismiss();
                    });
                    alertDialog.SetButton(GetString(Resource.String.ok), (s, ev) =>
                    {
                        try
                        {
                            AddtoCalendar.AddEventoCalendar(this, ProgramListItem);
                        }
                        catch (Exception)
                        {
                        }

                    });
                    alertDialog.Show();
                };

            }
            catch (Exception ex)
            {
                // Any exception during setup ends setup here with its message in a toast. Views
                // set up before the failure keep their new state, and later ones keep their layout
                // defaults.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Attaches the handler once. Calling this again would attach it twice and open two dialogs
        /// per tap.
        /// </summary>
        void HandleClicksForVirtualMeetings()
        {
            linearvirtualmeetingLink.Click += LinearvirtualmeetingLink_Click;
        }

        /// <summary>
        /// Re-reads the token, records the click with the program Id and VirtualMeetingType, then
        /// shows VirtualMeetingOverlayFragment as a dialog. The fragment receives the frame
        /// container and the meeting link, type, code, admin URL, program id and event code.
        /// </summary>
        async void LinearvirtualmeetingLink_Click(object sender, EventArgs e)
        {
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            var AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
            Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackVirtualMeetingClick(ProgramListItem.Id, AuthToken, ProgramListItem.VirtualMeetingType);
            var fragment = new VirtualMeetingOverlayFragment(GlobleEventId, virtualMeetingfragment, ProgramListItem.VirtualMeetingLink, ProgramListItem.MeetingType, ProgramListItem.VirtualMeetingCode, ProgramListItem.VirtualMeetingAdminBaseUrl, ProgramListItem.Id, privateEventCode);
            fragment.SetStyle((int)DialogFragmentStyle.Normal, Resource.Style.GoBackPopupStyle);
            fragment.Show(SupportFragmentManager, "mydialog");
            SupportFragmentManager.BeginTransaction();
        }

        /// <summary>
        /// Maps MeetingType to an icon and a button label. Conferencing types get
        /// join_virtual_event_button and streamed content types get join_virtual_content. A type
        /// not listed leaves the layout's default icon and link text.
        /// </summary>
        private void SetTextForVirtualMeetings()
        {
            this.txtvirtualmeetings.Text = this.Resources.GetString(Resource.String.virtual_event_classroom);

            if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.MicrosoftTeams)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.teams_icon_new);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_event_button);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.Zoom)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.zoom_icon_new);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_event_button);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.GoToMeeting)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.goto_icon);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_event_button);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.GoToWebinar)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.gotowebinar_icon);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_event_button);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.HLS)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.video);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_content);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.Youtube)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.youtube_icon);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_content);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.Vonage)
            {
                // This type and the next load the shared video drawable through the cached image
                // loader instead of setting it directly.
                MyApp.picassoWithCache.Load(Resource.Drawable.video).Into(this.virtualmeeting_icon);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_content);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.Mux)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.video).Into(this.virtualmeeting_icon);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_content);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.RTMP)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.video);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_content);
            }
            else if (this.ProgramListItem.MeetingType == Models.VirtualMeetingType.Others)
            {
                this.virtualmeeting_icon.SetImageResource(Resource.Drawable.video);
                txtvirtualmeetinglink.Text = this.Resources.GetString(Resource.String.join_virtual_event_button);
            }
        }

        void SetTypfaceforVirtualMeetings()
        {
            this.txtvirtualmeetinglink.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            this.txtvirtualmeetings.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
        }

        /// <summary>
        /// Below API 24, on tablets, a system font scale above 1.5 is clamped to 1.5 by updating
        /// the base context's resources. For example, a scale of 1.7 becomes 1.5, and a scale of
        /// 1.4 is left as it is.
        /// </summary>
        void SetTabletFontScaling()
        {
            Configuration config = Resources.Configuration;
            float fontScale = Resources.Configuration.FontScale;
            if ((int)Build.VERSION.SdkInt < 24 && Util.IsTablet(this) && fontScale > 1.5) //Set max scale 1.5 for all Tablets if Build is less than Nougat (7.0).
            {
                config.FontScale = 1.5f;
                DisplayMetrics metrics = Resources.DisplayMetrics;
                IWindowManager windowManager = GetSystemService(WindowService).JavaCast<IWindowManager>();
                windowManager.DefaultDisplay.GetMetrics(metrics);
                // ScaledDensity turns sp sizes into pixels, so it is recomputed from the clamped
                // scale. For example, a Density of 2.0 gives 3.0.
                metrics.ScaledDensity = config.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(config, metrics);
            }
        }

        /// <summary>
        /// Loads the questions matching ProgramListItem.PQIDs. With at least one question it fills
        /// the list and wires taps; otherwise it hides the section and its divider.
        /// </summary>
        void InitialiseProgramQuestions()
        {
            listprogramquestions = Core.HelperClasses.ProgramQuestionsHelper.Instance.GetProgramQuestionsForProgram(ProgramListItem.PQIDs, GlobleEventId);

            txtprogramquestions.Text = Resources.GetString(Resource.String.programquestions);

            if (listprogramquestions.Count > 0)
            {
                NonScrollableListView listView = FindViewById<NonScrollableListView>(Resource.Id.lstviewprogramquestions);
                programQuestionListAdapter = new Adapter.ProgramQuestionListAdapter(this, listprogramquestions, ProgramListItem.Id);
                listView.Adapter = programQuestionListAdapter;
                listView.ItemClick += delegate (object sender, Android.Widget.AdapterView.ItemClickEventArgs args)
                {
                    // The tapped question is found by position. Its Id and the program Id are
                    // passed to ProgramQuestionsDetailsActivity.
                    var listItem = listprogramquestions.ElementAt(args.Position);
                    Intent intent = new Intent(this, typeof(ProgramQuestionsDetailsActivity));
                    intent.PutExtra("ProgramQuestionId", listItem.Id);
                    intent.PutExtra("ProgramId", ProgramListItem.Id);
                    StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                };
            }
            else
            {
                linearprogramquestions.Visibility = ViewStates.Gone;
                viewProgramquestions.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Handles a tap on a related category. It looks up the stored category by
        /// customCategoryItemId, and if it is missing, refetches once while online and looks it up
        /// again. Each failure path shows a toast and returns before any navigation.
        /// </summary>
        protected async void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            try
            {
                var listItem = intesectedCustomCategories[e.Position];
                CustomCategories customCategoryItem = SQLClient.getInstance().GetItemFromCustomCategories(listItem.customCategoryItemId);

                if (customCategoryItem == null) //Call API whenever data not found on local.
                {
                    NetworkInfo networkInfo = ((ConnectivityManager)GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;

                    if (networkInfo != null && networkInfo.IsConnected)
                    {
                        var response = (await APIClient.getInstance().GetCustomCategories(AuthToken, GlobleEventId));
                        if (response != "success")
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.cannotloaddata), ToastLength.Short).Show();
                            return;
                        }
                        customCategoryItem = SQLClient.getInstance().GetItemFromCustomCategories(listItem.customCategoryItemId);
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.checkinternetconnection), ToastLength.Short).Show();
                        return;
                    }
                }
                // Only the exact ContentType "ExternalUrl" opens the web view with the content
                // URL. Every other type opens the list page with the id passed as the "subId"
                // string.
                if (customCategoryItem.ContentType == "ExternalUrl")
                {
                    Intent intent1 = new Intent(this, typeof(InformationItemDetailWebViewActivity));
                    intent1.PutExtra("InfoTitle", customCategoryItem.Name);
                    intent1.PutExtra("ExternalUrl", customCategoryItem.ContentUrl);
                    intent1.PutExtra("CustomCategoryItemId", customCategoryItem.customCategoryItemId);
                    this.StartActivity(intent1);
                    this.OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                }
                else
                {
                    Intent intent = new Intent(this, typeof(InformationItemDetailListPageActivity));
                    intent.PutExtra("subId", listItem.customCategoryItemId.ToString());
                    this.StartActivity(intent);
                    this.OverridePendingTransition(Resource.Animation.slide_right_in, Resource.Animation.slide_right_out);
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Finishes without calling the base method, so the slide-left animation replaces the
        /// default back transition.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            this.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
        }
        /// <summary>
        /// Reloads the row on every resume, so an evaluation finished in EvaluationActivity
        /// recolours the icon here. The question adapter is also told to redraw.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                ProgramListItem = SQLClient.getInstance().GetItemFromProgramList(ProgramId);
                if (ProgramListItem != null)
                {
                    if (ProgramListItem.IsEvaluated == true)
                    {
                        txtEvaluationIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.topNavBackgroundColor));
                    }
                    else
                    {
                        txtEvaluationIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.topNavBackgroundColorLight));
                    }
                }
                programQuestionListAdapter.NotifyDataSetChanged();
            }
            catch (Exception ex)
            {
                // Errors here are only written to the console, so the scanner dialog check below
                // still runs.
                Console.WriteLine(ex.Message);
            }

            // The static flag shows the dialog once and is then cleared, so a later resume does
            // not show it again.
            if (Util.IsShowOkDialogOnScannerClose)
            {
                ShowOkDialog(this.Resources.GetString(Resource.String.programvmscannerdialogcontent));
                Util.IsShowOkDialogOnScannerClose = false;
            }
        }

        /// <summary>
        /// Builds the dialog on the activity CrossCurrentActivity reports as current. It is not
        /// cancelable, so only OK closes it; OK hides and cancels the dialog and dismisses the
        /// shared HUD on the UI thread.
        /// </summary>
        async void ShowOkDialog(string message)
        {
            AlertDialog adDialog = null;
            adDialog = new AlertDialog.Builder(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity).Create();
            adDialog.SetTitle("");
            adDialog.SetMessage(message);
            adDialog.SetCancelable(false);
            adDialog.SetButton(this.Resources.GetString(Resource.String.ok), (s, args) =>
            {
                RunOnUiThread(() => {
                    adDialog.Hide();
                    adDialog.Cancel();
                    CustomAndHud.CustomAndHudDialog.Shared.Dismiss();
                });
            });
            adDialog.Show();
        }

        /// <summary>
        /// For the scanner request, every result must not be Denied. An empty grantResults array
        /// leaves allPermissionGranted true, because the loop never runs.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == SCANNER_REQUEST)
            {
                bool allPermissionGranted = true;
                foreach (Permission grant in grantResults)
                {
                    if (grant == Permission.Denied)
                        allPermissionGranted = false;
                }

                if (allPermissionGranted)
                {
                    // The two navigation calls differ only in EventCode, so a null or empty
                    // privateEventCode is sent as "".
                    if (string.IsNullOrEmpty(privateEventCode))
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this,
                            new RenleDex.Forms.PageModels.WebAccessPageModel
                            {
                                EntityId = ProgramListItem.Id,
                                EventId = GlobleEventId,
                                EventCode = "",
                                WebAccessModule = "ProgramVirtualMeeting",
                                Title = Resources.GetString(Resource.String.virtual_event_classroom_title),
                                OverrideBackButton = true,
                                OverrideRightButton = -1
                            });
                    }
                    else
                    {
                        Util.NavigateAndroid<WebAccessScannerPage>(this,
                            new RenleDex.Forms.PageModels.WebAccessPageModel
                            {
                                EntityId = ProgramListItem.Id,
                                EventId = GlobleEventId,
                                EventCode = privateEventCode,
                                WebAccessModule = "ProgramVirtualMeeting",
                                Title = Resources.GetString(Resource.String.virtual_event_classroom_title),
                                OverrideBackButton = true,
                                OverrideRightButton = -1
                            });
                    }
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.camerapermissionnotgrantederrormessage), ToastLength.Short).Show();
                }
                // Returning here keeps scanner results away from the base handler and from the
                // checks below.
                return;
            }


            // For other request codes only the first result is checked. MEETING_REQUEST adds the
            // program to the calendar, and every other code or denial goes to the base handler.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                switch (requestCode)
                {
                    case MEETING_REQUEST:
                        AddtoCalendar.AddEventoCalendar(this, ProgramListItem);
                        break;
                    default:
                        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                        break;
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// Wraps the context before the activity's resources are created, so the font-scale cap
        /// applies from the first inflation.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Caps the font scale at Util.TabFontScaleFactor on tablets and at
        /// Util.MobileThresholdScaleFactor on phones, overriding only the font scale. For example,
        /// if a cap were 1.2, a system scale of 1.4 becomes 1.2 and a scale of 1.0 is left as it
        /// is.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            if (Util.IsTablet(context, displayMetrics))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    var configuration = new Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    var configuration = new Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(configuration);
                }
            }

            // Below the cap, the context is still rebuilt with the current configuration, so this
            // method always returns a new configuration context.
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
