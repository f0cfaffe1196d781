/*
 * Builds the detail screen for one program and wires its actions. The program id is kept as text
 * in mContent, restored from saved state when present, and parsed to look the program up in the
 * local SQL store. OnCreateView reads the app id, auth token and event values from secure storage.
 * It inflates the program layout only for four activity types, then fills the header, time,
 * address, map, description, media lists, program questions, linked information categories and a
 * virtual meeting entry. Its click handlers start other activities or toggle the program in the
 * user's own list. That toggle writes the local store, schedules or cancels a reminder, raises the
 * static RefreshProgramCount event and, when online, posts user state to a server. OnAttach must
 * run first because ctx is used while the view is built, and OnResume later re-reads the program
 * to recolor the evaluation icon and refresh the question list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.Adapter;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;
using Java.Util;
using Plugin.CurrentActivity;
using EventApp.Core.Model;
using Xamarin.Essentials;
using AndroidX.Core.Content;
using AlertDialog = Android.App.AlertDialog;

namespace EventApp
{
    /// <summary>
    /// Fragment for a single program. Its fields cache the views found in OnCreateView and the
    /// values copied from ProgramListItem, and the click handlers and OnResume read those fields
    /// later, after the program layout has been inflated.
    /// </summary>
    public class ProgramFragment : Fragment
    {
        /// <summary>
        /// Bundle key used by OnSaveInstanceState to store mContent and by OnCreateView to restore
        /// it, so both sides must keep using this same constant.
        /// </summary>
        const string KEY_CONTENT = "ProgramFragment:Content";
        /// <summary>
        /// Program id as text. Every lookup parses it with Convert.ToInt32, so it must hold a
        /// decimal integer by the time OnCreateView runs. The placeholder value remains only when
        /// neither the content constructor nor saved state supplied an id.
        /// </summary>
        String mContent = "???";

        /// <summary>
        /// Parameterless constructor that Android calls when it recreates the fragment. The id then
        /// comes back from the saved bundle rather than from the other constructor.
        /// </summary>
        public ProgramFragment()
        {

        }

        /// <summary>
        /// In the fragment lifecycle this runs before OnCreateView, so ctx is already set when the
        /// typeface, duration and toggle code use it.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ctx = context;
        }
        /// <summary>
        /// Stores the given program id string. Appending to a StringBuilder and reading it back
        /// yields a string equal to content, and a null content gives an empty string because
        /// Append ignores null.
        /// </summary>
        public ProgramFragment(string content)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(content);
            mContent = sb.ToString();
        }

        TextView txtTime, txtDate, programHeaderTitle, txtEventLocation, txtListImag, txtListImagVr, txtEventAddress, txtEventAdd1,
            txtMap, txtProgramDesc, txtLinkedPrograms, txtvirtualmeetinglink, txtvirtualmeetings, txtFavIcon, txtAddToMyProgram, txtEvaluation, txtEvaluationIcon, txtprogramquestions;
        /// <summary>
        /// Program row loaded from the local store. Both OnCreateView and OnResume reload it from
        /// mContent, and the click handlers read it at click time, so they see the most recent
        /// reload.
        /// </summary>
        Programs ProgramListItem;
        /// <summary>
        /// Working copies of program values. They are reset to empty strings and zero coordinates
        /// before being filled from ProgramListItem, and the display code further down reads them
        /// rather than the row.
        /// </summary>
        string title, Address, City, Description, StartDate, FeaturedImageUrl, Location;
        double Longitude, Latitude;
        /// <summary>
        /// Media for the program split by type: listItems360Images receives the entries whose Type
        /// is the 360 marker and listItemsImages keeps the rest, each list feeding its own list
        /// view.
        /// </summary>
        List<ProgramMedia> listItemsImages = new List<ProgramMedia>();
        List<ProgramMedia> listItems360Images = new List<ProgramMedia>();
        ImageView imgBg, virtualmeeting_icon;
        LinearLayout linearMediaImages, linearMediaImagesVr, linearMap, linearProgramDesc, linearAddressMain, LytAddToMyProgram, Lytevaluation, LytMyProgramEvalutionView, linearprogramquestions, rootlinearvirtualmeetings, linearvirtualmeetingLink;
        View ViewMedia, ViewMediaVr, ViewRelatedInformation, viewProgramquestions, ViewVirtualMeetings, view1, mViewEvaluation;
        string day = string.Empty, month = string.Empty;
        List<Programs> itemDetail = new List<Programs>();

        RelativeLayout relativeInformation;
        /// <summary>
        /// Copied from the program and passed to the duration formatter, which decides from it
        /// whether the end part of the time range is shown.
        /// </summary>
        bool hideProgramEndTimeDuration;

        string AuthToken;
        NonScrollableListView LinkedProgramListView;
        List<ProgramCustomCategories> LinkedProgramsItems = new List<ProgramCustomCategories>();
        List<CustomCategories> intesectedCustomCategories = new List<CustomCategories>();
        MediaListAdapter adapter;
        List<LinkedProgramBaseClass> LinkItems = new List<LinkedProgramBaseClass>();
        /// <summary>
        /// Re-read from the store on each add and used only to find this program's index and start
        /// date for the reminder call.
        /// </summary>
        List<Programs> myProgramItemList;
        List<EventApp.Core.Model.ProgramQuestion> listprogramquestions = new List<EventApp.Core.Model.ProgramQuestion>();
        ProgramQuestionListAdapter programQuestionListAdapter;

        /// <summary>
        /// Start and end taken from the program. When local time zone display is switched on,
        /// OnCreateView overwrites them with converted values before formatting the duration text.
        /// </summary>
        DateTime startDateTime;
        DateTime endDateTime;

        /// <summary>
        /// GlobleEventId is the current event id parsed from secure storage. swapMyProgram mirrors
        /// whether this program is in the user's list, 0 for not added and 1 for added, and flips
        /// on every tap of the add button.
        /// </summary>
        int GlobleEventId, swapMyProgram;
        LinearLayout mLinBelowImage;
        TextView mTxtTitleBelow;

        Context ctx;
        FrameLayout virtualMeetingfragment;
        /// <summary>
        /// Private event code read from secure storage and handed to the virtual meeting overlay
        /// when the meeting link is tapped.
        /// </summary>
        string privateEventCode;
        int AppId;
        /// <summary>
        /// Static event raised with the text "cnt" after each add or remove. Because it is static,
        /// subscribers hear toggles from every instance of this fragment and stay referenced until
        /// they unsubscribe.
        /// </summary>
        public static event Action<string> RefreshProgramCount;
        /// <summary>
        /// Builds the whole screen in one pass. The order matters because later steps use earlier
        /// results; for example the virtual meeting setup and the program questions read
        /// ProgramListItem and views that are found above them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;
            try
            {
                // Saved state takes precedence over the constructor value, so a recreated fragment
                // reopens the same program.
                if (savedInstanceState != null && savedInstanceState.ContainsKey(KEY_CONTENT))
                {
                    mContent = savedInstanceState.GetString(KEY_CONTENT);
                }

                // Each secure storage task is blocked on with Result, so the values exist before
                // any view is filled. Keys are built from the current app id plus a name, so each
                // app id has its own token, event code and activity type.
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;
                privateEventCode = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventCode")).Result;

                string activityType = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "ActivityType")).Result;
                // Only these four activity types show the program layout. Any other value,
                // including null, falls through to the gallery layout at the end.
                if (activityType == "ProgramMain" || activityType == "ProgramTrack" || activityType == "MyProgram" || activityType == "ProgramFiltered")
                {
                    view = inflater.Inflate(Resource.Layout.programs_fragment, container, false);
                    string eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                    // Convert.ToInt32 returns 0 for a null string and throws FormatException for
                    // non-numeric text.
                    GlobleEventId = Convert.ToInt32(eventId);
                    ProgramListItem = SQLClient.getInstance().GetItemFromProgramList(Convert.ToInt32(mContent));

                    programHeaderTitle = view.FindViewById<TextView>(Resource.Id.headerTitle);
                    imgBg = view.FindViewById<ImageView>(Resource.Id.imgBg);
                    txtTime = view.FindViewById<TextView>(Resource.Id.txtTime);

                    virtualmeeting_icon = view.FindViewById<ImageView>(Resource.Id.virtualmeeting_icon);

                    LytAddToMyProgram = view.FindViewById<LinearLayout>(Resource.Id.lytMyProgram);
                    Lytevaluation = view.FindViewById<LinearLayout>(Resource.Id.Lytevaluation);
                    LytMyProgramEvalutionView = view.FindViewById<LinearLayout>(Resource.Id.LytMyProgramEvalutionView);
                    txtAddToMyProgram = view.FindViewById<TextView>(Resource.Id.txtAddToMyProgram);
                    txtEvaluation = view.FindViewById<TextView>(Resource.Id.txtevaluation);
                    txtFavIcon = view.FindViewById<TextView>(Resource.Id.favIcon);
                    txtEvaluationIcon = view.FindViewById<TextView>(Resource.Id.evaluationIcon);
                    view1 = view.FindViewById<View>(Resource.Id.view1);
                    mViewEvaluation = view.FindViewById<View>(Resource.Id.mViewEvaluation);

                    mLinBelowImage = view.FindViewById<LinearLayout>(Resource.Id.linBelowImage);
                    mTxtTitleBelow = view.FindViewById<TextView>(Resource.Id.txtTitleBelow);

                    programHeaderTitle.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    mTxtTitleBelow.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);

                    virtualMeetingfragment=view.FindViewById<FrameLayout>(Resource.Id.virtual_meeting_fragment);
                    // Glyphs drawn with the icon font that is applied to these two views further
                    // down. Their colors serve as the on and off indicators for the add and
                    // evaluation buttons.
                    txtFavIcon.Text = "\uF005";
                    txtEvaluationIcon.Text = "\uF118";
                    // LayoutParams(-1, -1) means match parent in both directions, and weight 1
                    // lets it fill the bar. These parameters go to whichever of the two bar
                    // buttons is left alone.
                    LinearLayout.LayoutParams lp2 = new LinearLayout.LayoutParams(-1, -1);
                    lp2.Weight = 1;
                    // do the leftover evaluation or add to my program checking
                    if (Utils.EnableMyProgram)
                    {
                        LytAddToMyProgram.Visibility = ViewStates.Visible;
                        // The initial state comes from the stored MyProgram flag, where 0 means
                        // not added. swapMyProgram starts from the same value, so the first tap
                        // performs the opposite action.
                        if (ProgramListItem.MyProgram == 0) // not added
                        {
                            txtFavIcon.SetTextColor(Android.Graphics.Color.ParseColor("#616161"));
                            txtAddToMyProgram.Text = Resources.GetString(Resource.String.addtomyprogramstring);
                            swapMyProgram = 0;
                        }
                        else
                        {
                            txtFavIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.accentcolor));// visible
                            txtAddToMyProgram.Text = Resources.GetString(Resource.String.programaddedstring);
                            swapMyProgram = 1;
                        }
                    }
                    else
                    {
                        LytAddToMyProgram.Visibility = ViewStates.Gone;//hidden
                        Lytevaluation.Visibility = ViewStates.Visible;
                        Lytevaluation.LayoutParameters = lp2;
                    }
                    // Combined with the checks around it there are four cases. With my program
                    // enabled and no EQIDs, only the add button shows and takes lp2. With both,
                    // both buttons show. With my program disabled and EQIDs present, only
                    // evaluation shows. With neither, the bar and both dividers are hidden.
                    if (!Utils.EnableMyProgram && string.IsNullOrEmpty(ProgramListItem.EQIDs))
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

                    // Evaluation is offered only when the program lists evaluation question ids in
                    // EQIDs.
                    if (string.IsNullOrEmpty(ProgramListItem.EQIDs))
                    {
                        Lytevaluation.Visibility = ViewStates.Gone;
                        LytAddToMyProgram.LayoutParameters = lp2;
                    }
                    else
                    {
                        Lytevaluation.Visibility = ViewStates.Visible;
                    }

                    // The evaluation icon uses the accent color once the program is marked
                    // evaluated, and the fixed #616161 color otherwise. OnResume repeats this same
                    // test.
                    if (ProgramListItem.IsEvaluated)
                    {
                        txtEvaluationIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.accentcolor));
                    }
                    else
                    {
                        txtEvaluationIcon.SetTextColor(Android.Graphics.Color.ParseColor("#616161"));
                    }


                    // Toggles membership in the user's program list. The label, icon color and
                    // swapMyProgram change first; the store write, reminder, announcement, count
                    // event and server post follow.
                    LytAddToMyProgram.Click += delegate
                    {
                        if (swapMyProgram == 0) // now it will be added to my program
                        {
                            swapMyProgram = 1;
                            txtAddToMyProgram.Text = Resources.GetString(Resource.String.programaddedstring);
                            txtFavIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.accentcolor));// visible
                            // The new flag is written before the list is re-read, so the lookups
                            // below can find this program. If it were absent, FirstOrDefault would
                            // return null and reading StartDate would throw.
                            SQLClient.getInstance().IsMyProgram(ProgramListItem.programItemId, swapMyProgram, GlobleEventId);
                            myProgramItemList = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
                            // Passes this program's index within the freshly read list, together
                            // with its start date from that list, its title and its id, to
                            // schedule the reminder.
                            RemindersHelperClass.AddReminder(Activity, myProgramItemList.FindIndex(x => x.programItemId == ProgramListItem.programItemId),
                                myProgramItemList.FirstOrDefault(x => x.programItemId == ProgramListItem.programItemId).StartDate, ProgramListItem.Title, ProgramListItem.programItemId, "MyProgramReminder");
                            Util.AnnounceTheEvent(Activity, Activity.Resources.GetString(Resource.String.addedtomyprogramstring));
                        }
                        else // remove from my program
                        {
                            swapMyProgram = 0;
                            txtAddToMyProgram.Text = Resources.GetString(Resource.String.addtomyprogramstring);
                            txtFavIcon.SetTextColor(Android.Graphics.Color.ParseColor("#616161"));
                            // Clears the flag in the store and cancels the reminder keyed by this
                            // program's id.
                            SQLClient.getInstance().IsMyProgram(ProgramListItem.programItemId, swapMyProgram, GlobleEventId);
                            RemindersHelperClass.CancelReminder(Activity, ProgramListItem.programItemId);

                            // A manually added program is deleted from the store when removed, and
                            // the hosting activity is finished because the program it shows no
                            // longer exists.
                            if (ProgramListItem.IsManuallyAdded)
                            {
                                SQLClient.getInstance().deleteProgram(ProgramListItem.programItemId);
                                Activity.Finish();
                            }
                            Util.AnnounceTheEvent(Activity, Activity.Resources.GetString(Resource.String.programremovedstring));
                        }


                        // The null check is needed because a C# event with no subscribers is null,
                        // and invoking it would throw.
                        if (RefreshProgramCount != null)
                        {
                            RefreshProgramCount("cnt");
                        }

                        // The user state is posted only when a connected network is reported. When
                        // offline, only the local store is updated here.
                        ConnectivityManager connectivity = (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                        NetworkInfo activeConnection = connectivity.ActiveNetworkInfo;
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            // Builds a state manager over the local user state database and the
                            // state API base URL, then posts the state for this token and event.
                            new UserStateManagement.Standard.Helpers.StateManager(new UserStateManagement.Standard.Model.StateManagerParams(
                                new EventApp.Core.HelperClasses.UserStateAPI.UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_STATE_API_KEY")).PostStateEntityToServer(AuthToken, GlobleEventId);
                        }

                    };


                    // Opens the evaluation screen with a slide transition, passing the evaluation
                    // question ids, program id and event id in a bundle.
                    Lytevaluation.Click += delegate
                    {
                        Intent intent = new Intent(Activity, typeof(EvaluationActivity));
                        Bundle b = new Bundle();

                        b.PutString("EQIDs", ProgramListItem.EQIDs);
                        b.PutInt("programItemId", ProgramListItem.programItemId);
                        b.PutInt("eventId", ProgramListItem.eventId);
                        intent.PutExtras(b);
                        StartActivity(intent);
                        Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                    };

                    txtEventLocation = view.FindViewById<TextView>(Resource.Id.txtEventLocation);
                    txtEventAddress = view.FindViewById<TextView>(Resource.Id.txtEventAddress);
                    txtEventAdd1 = view.FindViewById<TextView>(Resource.Id.txtEventAdd1);
                    txtMap = view.FindViewById<TextView>(Resource.Id.txtMap);
                    txtProgramDesc = view.FindViewById<TextView>(Resource.Id.txtProgramDesc);
                    txtListImag = view.FindViewById<TextView>(Resource.Id.txtListImag);
                    txtprogramquestions = view.FindViewById<TextView>(Resource.Id.txtprogramquestions);
                    txtListImagVr = view.FindViewById<TextView>(Resource.Id.txtListImagVr);
                    txtLinkedPrograms = view.FindViewById<TextView>(Resource.Id.txtLinkedPrograms);
                    LinkedProgramListView = view.FindViewById<NonScrollableListView>(Resource.Id.contentmfglist);
                    linearMap = view.FindViewById<LinearLayout>(Resource.Id.linearMap);
                    linearProgramDesc = view.FindViewById<LinearLayout>(Resource.Id.linearProgramDesc);
                    linearAddressMain = view.FindViewById<LinearLayout>(Resource.Id.linearAddressMain);
                    linearMediaImages = view.FindViewById<LinearLayout>(Resource.Id.linearMediaImages);
                    linearprogramquestions = view.FindViewById<LinearLayout>(Resource.Id.linearprogramquestions);
                    linearMediaImagesVr = view.FindViewById<LinearLayout>(Resource.Id.linearMediaImagesVr);
                    ViewMedia = view.FindViewById<View>(Resource.Id.ViewMedia);
                    ViewMediaVr = view.FindViewById<View>(Resource.Id.ViewMediaVr);
                    viewProgramquestions = view.FindViewById<View>(Resource.Id.viewprogramquestions);
                    ViewRelatedInformation = view.FindViewById<View>(Resource.Id.ViewRelatedInformation);
                    relativeInformation = view.FindViewById<RelativeLayout>(Resource.Id.relativeInformation);

                    rootlinearvirtualmeetings = view.FindViewById<LinearLayout>(Resource.Id.rootlinearvirtualmeetings);
                    linearvirtualmeetingLink = view.FindViewById<LinearLayout>(Resource.Id.linearvirtualmeetingLink);
                    txtvirtualmeetinglink = view.FindViewById<TextView>(Resource.Id.txtvirtualmeetinglink);
                    txtvirtualmeetings = view.FindViewById<TextView>(Resource.Id.txtvirtualmeetings);

                    ViewVirtualMeetings = view.FindViewById<View>(Resource.Id.viewVirtualMeetings);

                    // Fonts, texts and click wiring for the virtual meeting section are set up
                    // even when the section ends up hidden. These calls read ProgramListItem, so
                    // they must come after the lookup above.
                    SetTypfaceforVirtualMeetings();
                    SetTextForVirtualMeetings();
                    HandleClicksForVirtualMeetings();

                    // The section shows when VirtualMeetingType has text. HandleVisibilityForVOD
                    // may then hide it again for one meeting type that lacks video on demand
                    // details.
                    if (!string.IsNullOrEmpty(ProgramListItem.VirtualMeetingType))
                    {
                        rootlinearvirtualmeetings.Visibility = ViewStates.Visible;
                        ViewVirtualMeetings.Visibility = ViewStates.Visible;
                        HandleVisibilityForVOD(Convert.ToInt32(mContent));
                    }
                    else
                    {
                        rootlinearvirtualmeetings.Visibility = ViewStates.Gone;
                        ViewVirtualMeetings.Visibility = ViewStates.Gone;
                    }

                    // Bold is used for titles and labels, regular or medium for body text, and the
                    // icon font for the two glyphs.
                    programHeaderTitle.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtFavIcon.SetTypeface(FontFactory.GetFontAwesome(Activity), TypefaceStyle.Normal);
                    txtEvaluationIcon.SetTypeface(FontFactory.GetFontAwesome(Activity), TypefaceStyle.Normal);

                    txtEvaluation.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtAddToMyProgram.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtTime.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                    txtEventLocation.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                    txtEventAddress.SetTypeface(FontFactory.GetFontMedium(Activity), TypefaceStyle.Normal);
                    txtEventAdd1.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                    txtMap.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtProgramDesc.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                    txtListImag.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtListImagVr.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtprogramquestions.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                    txtLinkedPrograms.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);

                    // The map row starts hidden and becomes visible further down only when
                    // coordinates are present.
                    linearMap.Visibility = ViewStates.Gone;

                    // Resets the working values so that a missing program leaves empty text and
                    // zero coordinates behind.
                    title = string.Empty;
                    Address = string.Empty;
                    City = string.Empty;
                    Description = string.Empty;
                    StartDate = string.Empty;
                    FeaturedImageUrl = string.Empty;
                    Location = string.Empty;
                    Longitude = 0;
                    Latitude = 0;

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
                        hideProgramEndTimeDuration = ProgramListItem.HideEndTimeDuration;
                    }
                    else
                    {
                        // When no program row was found, a short toast reports it.
                        Toast.MakeText(Activity, Resources.GetString(Resource.String.program_not_found), ToastLength.Short).Show();
                    }

                    //play with the Media data
                    listItemsImages = SQLClient.getInstance().GetProgramMedia(Convert.ToInt32(mContent), GlobleEventId);
                    // Splits the fetched media: entries with Type "360image" are copied into
                    // listItems360Images and removed from listItemsImages. For example, five
                    // entries of which two are 360 leave three in the normal list and two in the
                    // VR list.
                    listItems360Images.Clear();
                    listItems360Images.AddRange(listItemsImages.Where(x => x.Type == "360image"));
                    listItemsImages.RemoveAll(x => x.Type == "360image");
                    // Linked information categories for this program, used further down to build
                    // the related information list.
                    LinkedProgramsItems = SQLClient.getInstance().GetProgramCustomCategories(Convert.ToInt32(mContent), GlobleEventId);

                    // Must run after txtprogramquestions and the question views are found, since
                    // it sets their text and visibility.
                    InitialiseProgramQuestions(view);

                    // Parallel arrays indexed like listItemsImages, so a click position maps
                    // directly to the same item's original URL and its image or video flag.
                    string[] itemPicProgramNames = new string[listItemsImages.Count];
                    string[] originalUrl = new string[listItemsImages.Count];
                    bool[] IsImage = new bool[listItemsImages.Count];
                    bool[] IsVideo = new bool[listItemsImages.Count];
                    List<string> itemProgramNames = new List<string>(); //take item names here

                    if (listItemsImages.Count > 0)
                    {
                        for (int i = 0; i < listItemsImages.Count; i++)
                        {
                            itemPicProgramNames[i] = listItemsImages[i].ThumbUrl;
                            originalUrl[i] = listItemsImages[i].Url;
                            IsImage[i] = listItemsImages[i].IsImage;
                            IsVideo[i] = listItemsImages[i].IsVideo;
                            itemProgramNames.Add(listItemsImages[i].Title);
                        }

                        NonScrollableListView listMediaView;
                        listMediaView = view.FindViewById<NonScrollableListView>(Resource.Id.contentmedialist);
                        listMediaView.Adapter = new MediaListAdapter(this.Context, itemProgramNames, itemPicProgramNames.ToList(), eventId, false);
                        // Opens the original URL in whatever app handles the view action for the
                        // matching MIME type. An item flagged as neither image nor video starts
                        // nothing but still runs the transition.
                        listMediaView.ItemClick += (sender, args) =>
                        {
                            if (IsImage[args.Position])
                            {
                                Intent intent = new Intent(Intent.ActionView);
                                Android.Net.Uri data = Android.Net.Uri.Parse(originalUrl[args.Position]);
                                intent.SetDataAndType(data, "image/*");
                                StartActivity(intent);
                            }
                            else if (IsVideo[args.Position])
                            {
                                //start the video URL
                                if (Utils.isinpicturemode)
                                {
                                    // Playback is refused while Utils.isinpicturemode is set, and
                                    // the handler returns before the transition call.
                                    Toast.MakeText(ctx, "Close video in picture in picture mode in order to play this media", ToastLength.Long).Show();
                                    return;
                                }
                                else
                                {
                                    Intent intent = new Intent(Intent.ActionView);
                                    Android.Net.Uri data = Android.Net.Uri.Parse(originalUrl[args.Position]);
                                    intent.SetDataAndType(data, "video/*");
                                    StartActivity(intent);
                                }
                               
                            }
                            // The slide transition is applied after the chosen activity has been
                            // started.
                            Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                        };
                    }
                    else
                    {
                        linearMediaImages.Visibility = ViewStates.Gone;
                        ViewMedia.Visibility = ViewStates.Gone;
                    }

                    //360 items
                    string[] itemPicProgramNamesVr = new string[listItems360Images.Count];
                    // Same parallel layout as the normal media, indexed by position in
                    // listItems360Images.
                    string[] originalUrlVr = new string[listItems360Images.Count];
                    List<string> itemProgramNamesVr = new List<string>(); //take item names here
                    itemProgramNamesVr.Clear();

                    if (listItems360Images.Count > 0)
                    {
                        for (int i = 0; i < listItems360Images.Count; i++)
                        {
                            itemPicProgramNamesVr[i] = listItems360Images[i].ThumbUrl;
                            originalUrlVr[i] = listItems360Images[i].Url;
                            itemProgramNamesVr.Add(listItems360Images[i].Title);
                        }

                        NonScrollableListView listMediaViewVr;
                        listMediaViewVr = view.FindViewById<NonScrollableListView>(Resource.Id.contentmedialistvr);
                        // If the layout has no VR list view, an info dialog is shown instead of
                        // wiring any clicks.
                        if (listMediaViewVr != null)
                        {
                            listMediaViewVr.Adapter = new MediaListAdapter(this.Context, itemProgramNamesVr, originalUrlVr.ToList(), eventId, false);
                            listMediaViewVr.ItemClick += (sender, args) =>
                            {
                                //catch the VR viewer package name
                                string vrPackageName = "com.ixdetra.renledexpanoviewer";

                                //initiate intent
                                Intent WebIntent = new Intent(vrPackageName + ".IvokingActivity");

                                // The clicked item's original URL is sent as the "toShow" extra,
                                // with a plain text type, to an explicit action formed from the
                                // viewer package name.
                                string imageURL = originalUrlVr[args.Position];
                                WebIntent.PutExtra("toShow", imageURL);
                                WebIntent.SetType("text/plain");
                                try
                                {
                                    // The viewer is started only if some activity answers the
                                    // intent. Otherwise a dialog offers to open the viewer's store
                                    // listing.
                                    if (Activity.PackageManager.QueryIntentActivities(WebIntent, PackageInfoFlags.MatchDefaultOnly).Count > 0)
                                    {
                                        StartActivityForResult(WebIntent, 1);
                                    }
                                    else
                                    {
                                        AlertDialog alertDialog = new AlertDialog.Builder(Activity).Create();
                                        alertDialog.SetTitle("Info");
                                        alertDialog.SetMessage(GetString(Resource.String.vr_viewer_info));
                                        // This button only dismisses the dialog; the other button
                                        // opens the store listing.
                                        alertDialog.SetButton3(GetString(Resource.String.download_viewer), (a, b) =>
                                        {
                                            alertDialog.Dismiss();

                                        });
                                        alertDialog.SetButton(GetString(Resource.String.alert_dialog_ok), (a, b) =>
                                        {
                                            try
                                            {
                                                // Tries the market scheme first and falls back to
                                                // the web store page when no activity handles that
                                                // scheme.
                                                StartActivityForResult(
                                               new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + vrPackageName)),
                                               1);
                                            }
                                            catch (ActivityNotFoundException)
                                            {
                                                StartActivityForResult(
                                                    new Intent(Intent.ActionView, Android.Net.Uri.Parse(
                                                      "https://play.google.com/store/apps/details?id=" + vrPackageName)),
                                                    1);
                                            }
                                        });
                                        alertDialog.Show();
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    // Failures while resolving or starting the viewer are logged
                                    // rather than shown to the user.
                                    Android.Util.Log.Error("Vr Viewer App", e.Message);
                                }
                                Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                            };
                        }
                        else
                        {
                            AlertDialog alertDialog = new AlertDialog.Builder(Activity).Create();
                            alertDialog.SetTitle("Info");
                            alertDialog.SetMessage("Missing UI elements!");
                            alertDialog.SetButton2(GetString(Resource.String.alert_dialog_ok), (a, b) =>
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

                    // With linked categories present, the list is built from the event's
                    // categories that match their ids. With none, the list, its header and its
                    // divider are hidden.
                    if (LinkedProgramsItems.Count > 0)
                    {
                        LinkItems.Clear();
                        for (var i = 0; i < LinkedProgramsItems.Count; i++)
                        {
                            LinkItems.Add(new LinkedProgramBaseClass()
                            {
                                Id = LinkedProgramsItems[i].CustomCategoryId,
                                LinkedProgramTitle = LinkedProgramsItems[i].Title
                            });
                        }

                        // Intersects the locally stored categories with the linked ids and sorts
                        // the result by name. OnListItemClick indexes this same list by click
                        // position, so the adapter must be built from it in this order.
                        var customcategories = SQLClient.getInstance().GetCustomCategoryList(GlobleEventId);
                        var InformationIds = LinkedProgramsItems.Select(x => x.CustomCategoryId).ToList();
                        intesectedCustomCategories = customcategories.Where(x => InformationIds.Contains(x.customCategoryItemId))
                            .OrderBy(x => x.Name).ToList();
                        // Refetches when any linked id has no local match. For example, three
                        // linked ids with only two local categories gives a count of 2 against 3,
                        // so categories are downloaded and the intersection recomputed.
                        if (intesectedCustomCategories == null ||
                            intesectedCustomCategories.Count == 0 ||
                            intesectedCustomCategories.Count != InformationIds.Count)
                        {
                            ConnectivityManager connectivity =
                                (ConnectivityManager)Activity.GetSystemService(Context.ConnectivityService);
                            NetworkInfo activeConnection = connectivity.ActiveNetworkInfo;
                            if (activeConnection != null && activeConnection.IsConnected)
                            {
                                var customCategoryTask = APIClient.getInstance()
                                    .GetCustomCategories(AuthToken, GlobleEventId);
                                // Result blocks until the download task finishes. Only the result
                                // "success" causes the store to be read again; any other result
                                // shows a toast and the stale intersection is kept.
                                if (customCategoryTask.Result == "success")
                                {
                                    customcategories = SQLClient.getInstance().GetCustomCategoryList(GlobleEventId);
                                    InformationIds = LinkedProgramsItems.Select(x => x.CustomCategoryId).ToList();
                                    intesectedCustomCategories = customcategories
                                        .Where(x => InformationIds.Contains(x.customCategoryItemId))
                                        .OrderBy(x => x.Name).ToList();
                                }
                                else
                                {
                                    Toast.MakeText(Context, Resources.GetString(Resource.String.API_strings_info_failed),
                                        ToastLength.Short).Show();
                                }
                            }
                            else
                            {
                                Toast.MakeText(Context, Resources.GetString(Resource.String.not_connected_to_internet),
                                    ToastLength.Short).Show();
                            }
                        }

                        // Names and icon URLs are selected in the same order as
                        // intesectedCustomCategories, which keeps adapter positions aligned with
                        // OnListItemClick.
                        LinkedProgramListView.Adapter = new MediaListAdapter(this.Context,
                            intesectedCustomCategories.Select(x => x.Name).ToList(),
                            intesectedCustomCategories.Select(x => x.IconUrl).ToList(), eventId, false
                            );
                        // Uses a named handler because the click needs async work and a lookup
                        // into the field list.
                        LinkedProgramListView.ItemClick += OnListItemClick;
                    }
                    else
                    {
                        LinkedProgramListView.Visibility = ViewStates.Gone;
                        txtLinkedPrograms.Visibility = ViewStates.Gone;
                        ViewRelatedInformation.Visibility = ViewStates.Gone;
                    }

                    // The location line is hidden when the text is empty and otherwise shows the
                    // program's location.
                    if (string.IsNullOrEmpty(Location))
                    {
                        txtEventLocation.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        txtEventLocation.Visibility = ViewStates.Visible;
                        txtEventLocation.Text = Location;
                    }

                    // The address block hides only when both city and address are empty. Otherwise
                    // both lines are set, and one of them may be blank.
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

                    // The map is offered only when both coordinates are non-zero. A double 0
                    // prints as "0", so a program at latitude 0 counts as having no location.
                    if (Latitude.ToString() != "0" && Longitude.ToString() != "0")
                    {
                        linearMap.Visibility = ViewStates.Visible;
                        // The map screen receives the coordinates, address and title in a bundle.
                        linearMap.Click += delegate
                        {
                            Intent intent = new Intent(Activity, typeof(MapActivity));
                            Bundle b = new Bundle();

                            b.PutDouble("Longitude", Longitude);
                            b.PutDouble("Latitude", Latitude);
                            b.PutString("Address", Address);
                            b.PutString("Title", title);

                            intent.PutExtras(b);
                            StartActivity(intent);
                            Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                        };
                    }
                    else
                    {
                        linearMap.Visibility = ViewStates.Gone;
                    }

                    imgBg.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

                    var currentLocale = Locale.Default.ToString();
                    // With local time display switched on, start and end are converted using the
                    // IANA zone name stored on the event row.
                    if (Utils.ShowProgramsInLocalTimeZone)
                    {
                        var item = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
                        startDateTime = TimeZoneHelper.GetLocalDateTime(startDateTime, item.TimeZoneIanaName);
                        endDateTime = TimeZoneHelper.GetLocalDateTime(endDateTime, item.TimeZoneIanaName);
                    }
                    // ProgramDurationLocalization implimentation
                    var formattedStartEndTime = ProgramDurationLocalization.GetProgramDuration(ctx,startDateTime, endDateTime, hideProgramEndTimeDuration);

                    // A blank duration result leaves txtTime with whatever text the layout
                    // defines.
                    if (!string.IsNullOrWhiteSpace(formattedStartEndTime))
                    {
                        txtTime.Text = formattedStartEndTime;
                    }

                    txtProgramDesc.Text = string.Empty;
                    programHeaderTitle.Text = string.Empty;

                    string desc = string.Empty;
                    if (string.IsNullOrEmpty(Description))
                    {
                        linearProgramDesc.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        // CRLF pairs become <br> so line breaks survive HTML rendering; "A\r\nB"
                        // becomes "A<br>B", while a lone \n is left unchanged. LinkMovementMethod
                        // then makes the links produced from phone numbers and emails tappable.
                        desc = Description.Replace("\r\n", "<br>"); //to keep new lines of text
                        Util.SetTextViewHTML(txtProgramDesc, Activity, Utils.MarkPhoneAndEmails(desc));
                        txtProgramDesc.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                    }

                    // The title is parsed as HTML into both title views, and
                    // ShowFeatureImageBelowTitle picks which of them is visible.
                    programHeaderTitle.SetText(Android.Text.Html.FromHtml(title), TextView.BufferType.Spannable);
                    mTxtTitleBelow.SetText(Android.Text.Html.FromHtml(title), TextView.BufferType.Spannable);
                    if (ProgramListItem.ShowFeatureImageBelowTitle)
                    {
                        programHeaderTitle.Visibility = ViewStates.Gone;
                        mLinBelowImage.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        programHeaderTitle.Visibility = ViewStates.Visible;
                        mLinBelowImage.Visibility = ViewStates.Gone;
                    }

                    // Without a featured image, the image view hides and the info area takes the
                    // navigation colors. With one, the title turns white with a shadow so it stays
                    // readable over the picture.
                    if (string.IsNullOrEmpty(FeaturedImageUrl))
                    {
                        imgBg.Visibility = ViewStates.Gone;
                        relativeInformation.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                        programHeaderTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    }
                    else
                    {
                        imgBg.Visibility = ViewStates.Visible;
                        programHeaderTitle.SetShadowLayer(3, 1, 1, Android.Graphics.Color.Black);
                        programHeaderTitle.SetTextColor(Android.Graphics.Color.White);
                        relativeInformation.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                        if (string.IsNullOrEmpty(FeaturedImageUrl))
                        {
                            imgBg.SetImageResource(Resource.Drawable.noimage);
                        }
                        else
                        {
                            MyApp.picassoWithCache.Load(FeaturedImageUrl).Placeholder(Resource.Drawable.noimage).Into(imgBg);//sets the image from cached source only
                        }
                    }
                    // The header height follows screen width times Utils.ProgramImageAspectRatio.
                    // For example, a 1080 pixel wide screen with a ratio of 0.5 gives 540;
                    // Convert.ToInt32 rounds halves to the even integer.
                    var layoutParameter = relativeInformation.LayoutParameters;
                    int width = Resources.DisplayMetrics.WidthPixels;
                    layoutParameter.Height = Convert.ToInt32(width * Utils.ProgramImageAspectRatio);
                    relativeInformation.LayoutParameters = layoutParameter;
                }
                else
                {
                    // Activity types other than the four program ones get the gallery layout with
                    // no further setup.
                    view = inflater.Inflate(Resource.Layout.mygallery_fragment, container, false); //fill in the contents here
                }

            }
            catch (System.Exception)
            {

            }
            return view;
        }


        /// <summary>
        /// For one meeting type, hides the virtual meeting section when no meeting details or no
        /// video on demand details are stored for the program id. Other types keep the visibility
        /// the caller set.
        /// </summary>
        private void HandleVisibilityForVOD(int programId)
        {
            var virtualmeetingItem = SQLClient.getInstance().GetMeetingDetails(programId);
            if (ProgramListItem.MeetingType == VirtualMeetingType.Mux)
            {
                if (virtualmeetingItem == null || virtualmeetingItem.VODDetails == null)
                {
                    rootlinearvirtualmeetings.Visibility = ViewStates.Gone;
                    ViewVirtualMeetings.Visibility = ViewStates.Gone;
                }
            }
        }

        private void HandleClicksForVirtualMeetings()
        {
            // Wired once per view creation; the handler reads ProgramListItem at click time.
            linearvirtualmeetingLink.Click += LinearvirtualmeetingLink_Click;
        }

        /// <summary>
        /// Records the click through the analytics client, then shows a dialog fragment through the
        /// child fragment manager. It passes the meeting link, type, code, admin base URL, program
        /// id, private event code and the frame layout found in OnCreateView.
        /// </summary>
        private void LinearvirtualmeetingLink_Click(object sender, EventArgs e)
        {
            EventApp.Core.HelperClasses.APICalls.AnalyticsClient.Instance.TrackVirtualMeetingClick(ProgramListItem.Id,AuthToken,ProgramListItem.VirtualMeetingType);
            AndroidX.Fragment.App.DialogFragment progressOverlay = new VirtualMeetingOverlayFragment(GlobleEventId, virtualMeetingfragment,
                ProgramListItem.VirtualMeetingLink, ProgramListItem.MeetingType, ProgramListItem.VirtualMeetingCode,
                ProgramListItem.VirtualMeetingAdminBaseUrl, ProgramListItem.Id, privateEventCode);
            // SetStyle has to be called before Show. StyleNormal with the app theme gives the
            // dialog the app's look.
            progressOverlay.SetStyle(DialogFragment.StyleNormal, Resource.Style.AppTheme);
            FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
            progressOverlay.Show(transaction, "mydialog");

        }

        /// <summary>
        /// Sets the section header, sizes the icon and then picks the icon and link text from
        /// MeetingType. Some types use the join meeting string and the rest use the join event
        /// string. A type with no branch keeps the layout's icon and text.
        /// </summary>
        private void SetTextForVirtualMeetings()
        {
            txtvirtualmeetings.Text = Resources.GetString(Resource.String.virtualmeeting);
            // LinearLayout.LayoutParams sizes are in pixels, so the icon's physical size varies
            // with screen density.
            var params2 = new LinearLayout.LayoutParams(130, 130);
            params2.Gravity = GravityFlags.CenterVertical;
            virtualmeeting_icon.LayoutParameters = params2;
            virtualmeeting_icon.SetScaleType(ImageView.ScaleType.CenterCrop);
            virtualmeeting_icon.SetPadding(0, 0, 0, 0);
            if (ProgramListItem.MeetingType == VirtualMeetingType.MicrosoftTeams)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_team_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_meeting);
            }

            else if (ProgramListItem.MeetingType == VirtualMeetingType.Zoom)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_zoom_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_meeting);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.GoToMeeting)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.gotomeeting).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_meeting);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.GoToWebinar)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.gotowebinar).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_meeting);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.HLS)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_fp_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_event);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.Youtube)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_youtube_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_event);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.Vimeo)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_vimeo_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_event);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.Vonage)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_fp_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_event);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.Mux)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_fp_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_event);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.RTMP)
            {
                virtualmeeting_icon.SetImageResource(Resource.Drawable.vm_fp_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_event);
            }
            else if (ProgramListItem.MeetingType == VirtualMeetingType.Others)
            {
                MyApp.picassoWithCache.Load(Resource.Drawable.vm_fp_icon).Into(virtualmeeting_icon);
                txtvirtualmeetinglink.Text = Resources.GetString(Resource.String.join_virtual_meeting);
            }
        }

        /// <summary>
        /// Uses ctx, which OnAttach set before OnCreateView called this method.
        /// </summary>
        private void SetTypfaceforVirtualMeetings()
        {
            txtvirtualmeetinglink.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            txtvirtualmeetings.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
        }
        /// <summary>
        /// Loads the questions named by the program's PQIDs for this event. With any questions, the
        /// list gets an adapter kept in programQuestionListAdapter for OnResume, and a click opens
        /// the detail screen with the question and program ids. With none, the section and its
        /// divider hide.
        /// </summary>
        private void InitialiseProgramQuestions(View rootview)
        {
            listprogramquestions = ProgramQuestionsHelper.Instance.GetProgramQuestionsForProgram(ProgramListItem.PQIDs, GlobleEventId);
            txtprogramquestions.Text = Resources.GetString(Resource.String.programQuestionsstr);
            if (listprogramquestions.Count > 0)
            {
                NonScrollableListView listProgramQuestions;
                listProgramQuestions = rootview.FindViewById<NonScrollableListView>(Resource.Id.contentprogramquestions);
                programQuestionListAdapter = new ProgramQuestionListAdapter(Context, listprogramquestions, ProgramListItem.Id);
                listProgramQuestions.Adapter = programQuestionListAdapter;
                listProgramQuestions.ItemClick += (sender, args) =>
                {
                    // The click position indexes listprogramquestions, the same list given to the
                    // adapter.
                    EventApp.Core.Model.ProgramQuestion question = listprogramquestions.ElementAt(args.Position);
                    Intent programQuestionsdetailsIntent = new Intent(Activity, typeof(ProgramQuestionsDetailsActivity));
                    programQuestionsdetailsIntent.PutExtra("ProgramQuestionId", question.Id);
                    programQuestionsdetailsIntent.PutExtra("ProgramId", ProgramListItem.Id);
                    StartActivity(programQuestionsdetailsIntent);
                    Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                };
            }
            else
            {
                linearprogramquestions.Visibility = ViewStates.Gone;
                viewProgramquestions.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Resolves the tapped related category by position, downloading all categories when it is
        /// not stored locally. It then opens either a web view for external URL content or the
        /// category list page.
        /// </summary>
        protected async void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Position indexes intesectedCustomCategories, the list the adapter was built
                // from.
                var SubCustomCategories = intesectedCustomCategories[e.Position];
                CustomCategories reclist = SQLClient.getInstance().GetItemFromCustomCategories(SubCustomCategories.customCategoryItemId);
                if (reclist == null)
                {
                    ConnectivityManager connectivity = (ConnectivityManager)Activity.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeConnection = connectivity.ActiveNetworkInfo;
                    if (activeConnection != null && activeConnection.IsConnected)
                    {
                        // Awaited here, unlike the blocking call in OnCreateView. A failed
                        // download or no connection shows a toast and stops the handler.
                        var customCategoryTask = await APIClient.getInstance().GetCustomCategories(AuthToken, GlobleEventId);
                        if (customCategoryTask == "success")
                        {
                            reclist = SQLClient.getInstance().GetItemFromCustomCategories(SubCustomCategories.customCategoryItemId);
                        }
                        else
                        {
                            Toast.MakeText(Context, Resources.GetString(Resource.String.API_strings_info_failed), ToastLength.Short).Show();
                            return;
                        }
                    }
                    else
                    {
                        Toast.MakeText(Context, Resources.GetString(Resource.String.not_connected_to_internet), ToastLength.Short).Show();
                        return;
                    }
                }

                // Content of type "ExternalUrl" opens in the web view with the name, URL and id as
                // extras. Everything else opens the list page keyed by subId.
                if (reclist.ContentType == "ExternalUrl")
                {
                    Intent moveToInformationWebView = new Intent(Activity, typeof(InformationItemDetailWebViewActivity));
                    moveToInformationWebView.PutExtra("InfoTitle", reclist.Name);
                    moveToInformationWebView.PutExtra("ExternalUrl", reclist.ContentUrl);
                    moveToInformationWebView.PutExtra("CustomCategoryItemId", reclist.customCategoryItemId.ToString());
                    StartActivity(moveToInformationWebView);
                    Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
                    return;
                }


                Intent homepageIntent = new Intent(Activity, typeof(InformationItemDetailListPageActivity));
                homepageIntent.PutExtra("subId", SubCustomCategories.customCategoryItemId.ToString());
                StartActivity(homepageIntent);
                Activity.OverridePendingTransition(Resource.Animation.slide_left_in, Resource.Animation.slide_left_out);
            }
            catch (System.Exception ex)
            {
                // Any exception, including a category still missing after a successful download,
                // ends in a toast that shows its message.
                Toast.MakeText(Activity, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Saves the program id so that the parameterless constructor path can restore it in
        /// OnCreateView.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(KEY_CONTENT, mContent);
        }

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // Reloads the program on every resume, so the evaluation icon reflects IsEvaluated
                // as it is stored at that moment.
                ProgramListItem = SQLClient.getInstance().GetItemFromProgramList(Convert.ToInt32(mContent));
                if (ProgramListItem != null)
                {
                    if (ProgramListItem.IsEvaluated)
                    {
                        txtEvaluationIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.accentcolor));
                    }
                    else
                    {
                        txtEvaluationIcon.SetTextColor(Android.Graphics.Color.ParseColor("#616161"));
                    }
                }

                // Asks the question adapter to redraw its rows.
                programQuestionListAdapter.NotifyDataSetChanged();
            }
            catch (System.Exception e)
            {
                // Failures here are written to the console instead of being raised.
                System.Console.WriteLine(e.Message);
            }

        }
    }
}
