/*
 * Shows one participant's profile for the current event. OnCreateView reads the app id, event id
 * and auth token from secure storage, then loads the participant row from the local SQL store
 * using the id held in mContent. It binds the name, photo or initials, notes, contact rows, social
 * links and interests to the inflated layout, hiding rows whose value is empty, and wires taps to
 * a call/text dialog, email, a web view and a chat page. The favorite and note handlers change the
 * loaded participant object, write it back with UpdateParticipant, recolor the icons and, when a
 * network is active, post user state to the server in a background task. mContent must parse as an
 * integer; it is kept across recreation through OnSaveInstanceState and the saved bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using Square.Picasso;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// Fragment whose fields are all filled in OnCreateView. The link handlers read the string
    /// fields copied there, so they use the values as loaded. The favorite and note handlers
    /// instead change and save listItems itself.
    /// </summary>
    public class ParticipantFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Bundle key under which mContent is saved in OnSaveInstanceState and read back in
        /// OnCreateView.
        /// </summary>
        private const string KEY_CONTENT = "ParticipantFragment:Content";
        /// <summary>
        /// Participant id kept as text and parsed with Convert.ToInt32 for both database lookups.
        /// If neither the constructor nor the bundle set it, "???" makes the parse throw, so the
        /// outer catch returns the inflated but unbound layout.
        /// </summary>
        string mContent = "???";
        TextView lblValueTitle;
        TextView lblValuePhone;
        TextView lblvalueEmail;
        TextView lblValueSite;
        TextView lblValueFacebook;
        TextView lblValueLinkdin;
        TextView lblValueTwitter;
        TextView lblValueInstagram;
        TextView lblProfileName;
        TextView lblCompany;
        TextView lblDecsription;
        TextView lblphone;
        TextView lblEmail;
        TextView lblsite;
        TextView lblFacebook;
        TextView lblLinkdin;
        TextView lblTwitter;
        TextView lblInstagram;
        TextView txtInterest;
        TextView txtAddToFavoritesIcon;
        TextView txtAddToFavorites;
        TextView txtMyNoteIcon;
        TextView addParticipantToChat;
        ImageView imgProfilePic;
        LinearLayout linearPhone;
        LinearLayout linearEmail;
        LinearLayout linearsite;
        LinearLayout linearFacebook;
        LinearLayout linearLinkdin;
        LinearLayout linearTwitter;
        LinearLayout linearInstagram;
        LinearLayout FavoritesContainer;
        LinearLayout MyNoteContainer;
        LinearLayout ChatContainer;
        Android.Views.View ViewPhone;
        Android.Views.View ViewEmail;
        Android.Views.View ViewSite;
        Android.Views.View ViewFacebook;
        Android.Views.View ViewLinkdin;
        Android.Views.View ViewTwitter;
        NestedListView InterestList;
        /// <summary>
        /// Participant record for mContent and GlobleEventId, or null when no row matches. The
        /// favorite and note handlers mutate this object and pass it to UpdateParticipant.
        /// </summary>
        EventApp.Models.Participants listItems;
        List<ParticipantInterest> ParticipantInterestList;
        /// <summary>
        /// Rows handed to the interest adapter; it is cleared before each refill so repeated view
        /// creation does not duplicate entries.
        /// </summary>
        List<ParticipantInterestBaseClass> LinkItems = new List<ParticipantInterestBaseClass>();

        /// <summary>
        /// The fields from Id through Website are copies of listItems values taken once in
        /// OnCreateView. They stay null when no participant was found.
        /// </summary>
        string Id;
        string eventId;
        string ModifiedUtc;
        string Company;
        string LastName;
        string FirstName;
        string PhotoUrl;
        string IconUrl;
        string Phone;
        string Email;
        string TwitterHandle;
        string FacebookProfileId;
        string LinkedInPublicProfileUrl;
        string Notes;
        string Title_;
        string Instagram;
        string Website;
        /// <summary>
        /// Event id parsed from secure storage. Convert.ToInt32 turns a null stored value into 0
        /// and throws on non-numeric text.
        /// </summary>
        private int GlobleEventId;
        ParticipantInterestStringAdapter adapter;
        /// <summary>
        /// Token passed to PostStateEntityToServer when favorite or note changes are synced.
        /// </summary>
        private string AuthToken = string.Empty;
        TextView mTxtChat, mTxtNotes, mTxtFav;
        private LinearLayout mLinFavBar;
        /// <summary>
        /// Circle of initials shown in place of the photo when the participant has no PhotoUrl.
        /// </summary>
        public TextView initialsView;
        private int AppId;

        /// <summary>
        /// Parameterless constructor used when the framework recreates the fragment; mContent then
        /// comes only from the saved bundle.
        /// </summary>
        public ParticipantFragment() { }

        /// <summary>
        /// Stores the participant id text passed by the creator, for example "42", which
        /// OnCreateView later parses to 42.
        /// </summary>
        public ParticipantFragment(string content)
        {
            var sb = new StringBuilder();
            sb.Append(content);
            mContent = sb.ToString();
        }

        /// <summary>
        /// Builds and binds the whole profile in one try block. An exception anywhere stops the
        /// remaining steps, and the method returns the view as far as it got, or null if inflation
        /// itself failed.
        /// </summary>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = null;
            try
            {
                // A value restored from the bundle after recreation replaces whatever the
                // constructor set.
                if (savedInstanceState != null && savedInstanceState.ContainsKey(KEY_CONTENT))
                {
                    mContent = savedInstanceState.GetString(KEY_CONTENT);
                }

                view = inflater.Inflate(Resource.Layout.participantFragment, container, false);

                // Waits on each storage task's Result, so these reads complete before binding
                // starts. The app id forms the per-app keys for the event id and token.
                AppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                string GlobleEventIdOld = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId")).Result;
                GlobleEventId = Convert.ToInt32(GlobleEventIdOld);
                AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken")).Result;

                // Looks up the participant by numeric id within the current event.
                listItems = SQLClient.getInstance().GetItemFromParticipantList(Convert.ToInt32(mContent), GlobleEventId);
                // When no row is found, every copied string stays null and the visibility checks
                // below hide all the value rows.
                if(listItems !=null)
                {
                    Id = listItems.ParticipantId.ToString();
                    eventId = listItems.eventId.ToString();
                    ModifiedUtc = listItems.ModifiedUtc;
                    Company = listItems.Company;
                    LastName = listItems.LastName;
                    FirstName = listItems.FirstName;
                    PhotoUrl = listItems.PhotoUrl;
                    IconUrl = listItems.IconUrl;
                    Phone = listItems.Phone;
                    Email = listItems.Email;
                    Website = listItems.Website;
                    FacebookProfileId = listItems.FacebookProfileId;
                    LinkedInPublicProfileUrl = listItems.LinkedInPublicProfileUrl;
                    TwitterHandle = listItems.TwitterHandle;
                    Instagram = listItems.Instagram;
                    Notes = listItems.Notes;
                    Title_ = listItems.Title;
                }


                this.imgProfilePic = view.FindViewById<ImageView>(Resource.Id.imgCheck);
                this.InterestList = view.FindViewById<NestedListView>(Resource.Id.listInterets);

                FavoritesContainer = view.FindViewById<LinearLayout>(Resource.Id.favoriteContainer);
                MyNoteContainer = view.FindViewById<LinearLayout>(Resource.Id.notesContainer);
                ChatContainer = view.FindViewById<LinearLayout>(Resource.Id.chatContainer);

                lblProfileName = view.FindViewById<TextView>(Resource.Id.lblProfileName);
                lblCompany = view.FindViewById<TextView>(Resource.Id.lblCompany);
                lblDecsription = view.FindViewById<TextView>(Resource.Id.lblDecsription);
                lblphone = view.FindViewById<TextView>(Resource.Id.lblphone);
                lblEmail = view.FindViewById<TextView>
                (Resource.Id.lblEmail);
                lblsite = view.FindViewById<TextView>(Resource.Id.lblsite);
                lblFacebook = view.FindViewById<TextView>(Resource.Id.lblFacebook);
                lblLinkdin = view.FindViewById<TextView>(Resource.Id.lblLinkdin);
                lblTwitter = view.FindViewById<TextView>(Resource.Id.lblTwitter);
                lblInstagram = view.FindViewById<TextView>(Resource.Id.lblInstagram);
                txtInterest = view.FindViewById<TextView>(Resource.Id.txtInterest);
                addParticipantToChat = view.FindViewById<TextView>(Resource.Id.addParticipantToChat);
                mTxtFav = view.FindViewById<TextView>(Resource.Id.txtfav);
                mTxtNotes = view.FindViewById<TextView>(Resource.Id.txtnote);
                mTxtChat = view.FindViewById<TextView>(Resource.Id.txtChat);
                mLinFavBar = view.FindViewById<LinearLayout>(Resource.Id.linearFavBarLayout);
                initialsView = (TextView)view.FindViewById(Resource.Id.txtInitals);
                txtAddToFavoritesIcon = view.FindViewById<TextView>(Resource.Id.addToFavoritesIcon);
                txtMyNoteIcon = view.FindViewById<TextView>(Resource.Id.myNoteIcon);

                // Rounded shape with a 100 px corner radius, set as the background of the
                // favorite, note and chat icons. It takes the top-nav background color, or the
                // top-nav foreground color when the background is not dark.
                GradientDrawable shape = new GradientDrawable();
                shape.SetShape(ShapeType.Rectangle);
                shape.SetCornerRadius(100);
                shape.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                shape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    shape.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                    shape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                }

                txtAddToFavoritesIcon.SetBackgroundDrawable(shape);
                txtMyNoteIcon.SetBackgroundDrawable(shape);
                addParticipantToChat.SetBackgroundDrawable(shape);
                // The favorite icon gets FavoriteColor only when listItems exists and IsFavorite
                // is true; a null record falls to white.
                if (listItems?.IsFavorite == true)
                {
                    txtAddToFavoritesIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.FavoriteColor));
                }
                else
                {
                    txtAddToFavoritesIcon.SetTextColor(Color.White);
                }
                // Note is the user's own note, separate from Notes (the profile description bound
                // later). The icon is highlighted only when Note has non-whitespace text.
                if (!string.IsNullOrWhiteSpace(listItems?.Note))
                {
                    txtMyNoteIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.FavoriteColor));
                }
                else
                {
                    txtMyNoteIcon.SetTextColor(Color.White);
                }

                // The three icon views use the awesome font so the escaped characters set below
                // render as glyphs.
                txtAddToFavoritesIcon.SetTypeface(FontFactory.GetFontAwesome(Android.App.Application.Context), TypefaceStyle.Normal);
                txtMyNoteIcon.SetTypeface(FontFactory.GetFontAwesome(Android.App.Application.Context), TypefaceStyle.Normal);
                initialsView.SetTypeface(FontFactory.GetFontRegular(Android.App.Application.Context), TypefaceStyle.Normal);

                // Row captions are loaded from string resources and upper-cased.
                lblphone.Text = Resources.GetString(Resource.String.lblphone).ToUpper();
                lblEmail.Text = Resources.GetString(Resource.String.lblemail).ToUpper();
                lblsite.Text = Resources.GetString(Resource.String.lblsite).ToUpper();
                lblFacebook.Text = Resources.GetString(Resource.String.lblfacebook).ToUpper();
                lblLinkdin.Text = Resources.GetString(Resource.String.lbllinkdin).ToUpper();
                lblTwitter.Text = Resources.GetString(Resource.String.lbltwitter).ToUpper();
                lblInstagram.Text = Resources.GetString(Resource.String.lblinstagram).ToUpper();

                // Glyph codes for the favorite, note and chat icons. They rely on the awesome font
                // applied at 212, 213 and 276.
                txtAddToFavoritesIcon.Text = "\uf005";
                txtMyNoteIcon.Text = "\uf044";
                addParticipantToChat.Text = "\uf086";

                lblValueTitle = view.FindViewById<TextView>(Resource.Id.lblValueTitle);
                lblValuePhone = view.FindViewById<TextView>(Resource.Id.lblValuePhone);
                lblvalueEmail = view.FindViewById<TextView>(Resource.Id.lblvalueEmail);
                lblValueSite = view.FindViewById<TextView>(Resource.Id.lblValueSite);
                lblValueFacebook = view.FindViewById<TextView>(Resource.Id.lblValueFacebook);
                lblValueLinkdin = view.FindViewById<TextView>(Resource.Id.lblValueLinkdin);
                lblValueTwitter = view.FindViewById<TextView>(Resource.Id.lblValueTwitter);
                lblValueInstagram = view.FindViewById<TextView>(Resource.Id.lblValueInstagram);


                linearPhone = view.FindViewById<LinearLayout>(Resource.Id.LinearPhone);
                linearEmail = view.FindViewById<LinearLayout>(Resource.Id.LinearEmail);
                linearsite = view.FindViewById<LinearLayout>(Resource.Id.Linearsite);
                linearFacebook = view.FindViewById<LinearLayout>(Resource.Id.LinearFacebook);
                linearLinkdin = view.FindViewById<LinearLayout>(Resource.Id.LinearLinkdin);
                linearTwitter = view.FindViewById<LinearLayout>(Resource.Id.LinearTwitter);
                linearInstagram = view.FindViewById<LinearLayout>(Resource.Id.LinearInstagram);

                ViewPhone = view.FindViewById<Android.Views.View>(Resource.Id.ViewPhone);
                ViewEmail = view.FindViewById<Android.Views.View>(Resource.Id.ViewEmail);
                ViewSite = view.FindViewById<Android.Views.View>(Resource.Id.ViewSite);
                ViewFacebook = view.FindViewById<Android.Views.View>(Resource.Id.ViewFacebook);
                ViewLinkdin = view.FindViewById<Android.Views.View>(Resource.Id.ViewLinkdin);
                ViewTwitter = view.FindViewById<Android.Views.View>(Resource.Id.ViewTwitter);

                lblProfileName.SetTypeface(FontFactory.GetFontMedium(Activity), TypefaceStyle.Normal);
                lblCompany.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblDecsription.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblphone.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                lblEmail.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                lblsite.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                lblFacebook.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                lblLinkdin.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                lblTwitter.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                lblInstagram.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                mTxtFav.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                mTxtNotes.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                mTxtChat.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                initialsView.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValueTitle.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblvalueEmail.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValuePhone.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValueSite.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValueFacebook.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValueLinkdin.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValueTwitter.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                lblValueInstagram.SetTypeface(FontFactory.GetFontRegular(Activity), TypefaceStyle.Normal);
                txtInterest.SetTypeface(FontFactory.GetFontBold(Activity), TypefaceStyle.Normal);
                addParticipantToChat.SetTypeface(FontFactory.GetFontAwesome(Activity), TypefaceStyle.Normal);

                // These three reads feed only the chat-visibility test below.
                var applicationInfo = SQLClient.getInstance().GetApplicationInfo();
                var participantInfo = SQLClient.getInstance().GetParticipantInformation();
                var menuEvent = SQLClient.getInstance().GetAllMenuEvents();

                // Chat is offered only when all of these hold: the participant has an owning user;
                // the current user's participant info exists with a different id and non-blank
                // first and last names; and messaging is enabled at both the application level and
                // the event menu level.
                if (!string.IsNullOrWhiteSpace(listItems?.OwningUserId) && participantInfo != null && listItems.ParticipantId != participantInfo.participantId && !string.IsNullOrWhiteSpace(participantInfo.FirstName) && !string.IsNullOrWhiteSpace(participantInfo.LastName) && applicationInfo.EnableMessaging && menuEvent.EnableMessaging)
                {
                    ChatContainer.Visibility = ViewStates.Visible;
                    // On tablets the action bar gets 150 dp side margins; on phones the layout's
                    // own margins stay.
                    if (Util.IsTablet(Activity))
                    {
                        ((LinearLayout.LayoutParams)mLinFavBar.LayoutParameters).LeftMargin = (int)Util.DipToPixels(Activity, 150);
                        ((LinearLayout.LayoutParams)mLinFavBar.LayoutParameters).RightMargin = (int)Util.DipToPixels(Activity, 150);
                    }
                }
                else
                {
                    // With chat hidden, setting its weight to 0 lets the favorite and note
                    // containers share the bar. The bar is narrowed with 95 dp margins on phones
                    // or 200 dp on tablets.
                    ChatContainer.Visibility = ViewStates.Gone;
                    LinearLayout.LayoutParams layoutParams = (LinearLayout.LayoutParams)ChatContainer.LayoutParameters; layoutParams.Weight = 0;
                    ((LinearLayout.LayoutParams)mLinFavBar.LayoutParameters).LeftMargin = (int)Util.DipToPixels(Activity, 95);
                    ((LinearLayout.LayoutParams)mLinFavBar.LayoutParameters).RightMargin = (int)Util.DipToPixels(Activity, 95);
                    if (Util.IsTablet(Activity))
                    {
                        ((LinearLayout.LayoutParams)mLinFavBar.LayoutParameters).LeftMargin = (int)Util.DipToPixels(Activity, 200);
                        ((LinearLayout.LayoutParams)mLinFavBar.LayoutParameters).RightMargin = (int)Util.DipToPixels(Activity, 200);
                    }
                }

                // The favorite and note taps use the named handlers further down, which update
                // listItems and sync state.
                FavoritesContainer.Click += FavoritesContainer_Click;
                MyNoteContainer.Click += MyNoteContainer_Click;

                // Tapping the phone number opens a title-less dialog with call, text and cancel
                // buttons. Any failure while building it is only logged to standard error.
                lblValuePhone.Click += delegate
                {

                    try
                    {
                        Dialog dialogAction = new Dialog(Activity);
                        dialogAction.RequestWindowFeature((int)WindowFeatures.NoTitle);
                        dialogAction.SetContentView(Resource.Layout.DialogPhoneLayout);
                        Button phone = dialogAction.FindViewById<Button>(Resource.Id.btn_call);
                        Button text = dialogAction.FindViewById<Button>(Resource.Id.btn_text);
                        Button Cancel = dialogAction.FindViewById<Button>(Resource.Id.btn_Cancel);
                        phone.Text = Resources.GetString(Resource.String.lblcall); ;
                        text.Text = Resources.GetString(Resource.String.lbltext); ;
                        Cancel.Text = Resources.GetString(Resource.String.lblcancel); ;

                        phone.Click += delegate
                        {
                            dialogAction.Dismiss();
                            // ActionDial opens the dialer with the number filled in from the Phone
                            // field copied at load time; the user still has to place the call.
                            Intent intent = new Intent(Intent.ActionDial);
                            intent.SetData(Android.Net.Uri.Parse("tel:" + Phone));
                            StartActivity(intent);
                            this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);
                        };

                        text.Click += delegate
                        {
                            dialogAction.Dismiss();
                            // Opens a messaging app for the sms: URI with an empty body extra.
                            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("sms:" + Phone));
                            intent.PutExtra("sms_body", string.Empty);
                            StartActivity(intent);
                            this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);
                        };
                        Cancel.Click += delegate
                        {
                            dialogAction.Dismiss();
                        };

                        // With cancel-on-outside disabled, the dialog closes only through one of
                        // its three buttons.
                        dialogAction.SetCancelable(false);
                        dialogAction.Show();
                    }
                    catch (Exception ex)
                    {
                        System.Console.Error.WriteLine("Action phone : " + ex.Message);
                    }

                };


                // Records the participant as a chat participant and checks whether it is blocked,
                // then navigates to the chat page titled with the first and last names.
                // OverrideRightButton is 1 for a blocked participant and 0 otherwise.
                ChatContainer.Click += delegate
                {

                    var chatParticipant = new ChatParticipant() { Id = listItems.ParticipantId };
                    EventApp.Core.HelperClasses.ChatSQLClient.getInstance().SaveChatParticipant(chatParticipant);
                    var isBlocked = EventApp.Core.HelperClasses.ChatSQLClient.getInstance().IsParticipantBlocked(listItems.ParticipantId);
                    Util.NavigateAndroid<ChatPage>(Activity, new ChatPageModel
                    {
                        ChatParticipantId = listItems.ParticipantId,
                        Title = string.Format("{0} {1}", listItems.FirstName, listItems.LastName),
                        OverrideBackButton = true,
                        OverrideRightButton = isBlocked ? 1 : 0

                    });
                };

                lblValueSite.Click += delegate
                {
                    string mUrl;
                    if (Website.Contains("http"))
                    {
                        mUrl = Website;
                    }
                    else
                    {
                        mUrl = "http://" + Website;
                    }

                    // WebviewActivity receives the URL and a type label through the "textUrl" and
                    // "textType" extras.
                    Intent intent = new Intent(Activity, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", mUrl);
                    intent.PutExtra("textType", "Site");
                    StartActivity(intent);
                    this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);

                };
                lblValueFacebook.Click += delegate
                {
                    string mUrl;
                    if (FacebookProfileId.Contains("http"))
                    {
                        mUrl = FacebookProfileId;
                    }
                    else
                    {
                        mUrl = "https://www.facebook.com/" + FacebookProfileId;
                    }
                    Intent intent = new Intent(Activity, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", mUrl);
                    intent.PutExtra("textType", "Facebook");
                    StartActivity(intent);
                    this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);

                };
                lblValueLinkdin.Click += delegate
                {
                    string mUrl;
                    // A bare value such as "someid" becomes "in.linkedin.com/in/someid", with no
                    // scheme prepended.
                    if (LinkedInPublicProfileUrl.Contains("http"))
                    {
                        mUrl = LinkedInPublicProfileUrl;
                    }
                    else
                    {
                        mUrl = "in.linkedin.com/in/" + LinkedInPublicProfileUrl;
                    }


                    Intent intent = new Intent(Activity, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", mUrl);
                    intent.PutExtra("textType", "Linkdin");
                    StartActivity(intent);
                    this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);

                };
                lblValueTwitter.Click += delegate
                {
                    string mUrl;
                    if (TwitterHandle.Contains("http"))
                    {
                        mUrl = TwitterHandle;
                    }
                    else
                    {
                        mUrl = "http://www.twitter.com/" + TwitterHandle;
                    }

                    Intent intent = new Intent(Activity, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", mUrl);
                    intent.PutExtra("textType", "Twitter");
                    StartActivity(intent);
                    this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);

                };

                lblValueInstagram.Click += delegate
                {
                    string mUrl;
                    if (Instagram.Contains("http"))
                    {
                        mUrl = Instagram;
                    }
                    else
                    {
                        mUrl = "https://instagram.com/" + Instagram;
                    }


                    Intent intent = new Intent(Activity, typeof(WebviewActivity));
                    intent.PutExtra("textUrl", mUrl);
                    intent.PutExtra("textType", "Instagram");
                    StartActivity(intent);
                    this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);

                };


                // Errors from here on are shown as a short toast and skip the remaining binding.
                // The click handlers registered above stay attached.
                try
                {
                    // IsNullOrEmpty is true for a null record as well, so the else branch runs
                    // only when listItems exists and has a photo URL.
                    if (string.IsNullOrEmpty(listItems?.PhotoUrl))
                    {
                        initialsView.Visibility = ViewStates.Visible;
                        // The initials come from the copied first and last names and are drawn on
                        // an oval in the top-nav colors.
                        initialsView.Text = Utils.getUserFirstandLastChar(FirstName, LastName);
                        initialsView.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                        GradientDrawable initialsShape = new GradientDrawable();
                        initialsShape.SetShape(ShapeType.Oval);
                        initialsShape.SetCornerRadius(100);
                        initialsShape.SetColor(Color.ParseColor(Utils.topNavBackgroundColor));
                        initialsShape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));

                        // When the nav background is not dark, fill and text colors swap: the oval
                        // uses the foreground color and the text uses the background color.
                        if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                        {
                            initialsShape.SetColor(Color.ParseColor(Utils.topNavForegroundColor));
                            initialsShape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
                            initialsView.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
                        }

                        initialsView.SetBackgroundDrawable(initialsShape);
                    }
                    else
                    {
                        // Invisible rather than Gone, so the initials view keeps its space while
                        // Picasso loads the photo into imgProfilePic from its cache-enabled
                        // instance.
                        initialsView.Visibility = ViewStates.Invisible;
                        MyApp.picassoWithCache.Load(listItems.PhotoUrl).Into(imgProfilePic);
                    }
                    imgProfilePic.ContentDescription = FirstName + " " + LastName;
                    lblProfileName.SetTextColor(Color.Black);
                    lblCompany.SetTextColor(Color.Black);
                    lblProfileName.Text = FirstName + " " + LastName;
                    lblCompany.Text = Company;

                    // The company text is already set; the label is removed from the layout only
                    // when the value is empty.
                    if (string.IsNullOrEmpty(Company))
                    {
                        lblCompany.Visibility = ViewStates.Gone;
                    }

                    var notes = string.Empty;
                    if (!string.IsNullOrEmpty(Notes))
                    {
                        // Line breaks become <br> before phone numbers and emails are marked and
                        // HTML entities decoded. For example, "a\r\nb" becomes "a<br>b".
                        // LinkMovementMethod makes the resulting links tappable.
                        notes = Notes.Replace("\r\n", "<br>");
                        lblDecsription.SetText(Html.FromHtml(WebUtility.HtmlDecode(Utils.MarkPhoneAndEmails(notes))), TextView.BufferType.Spannable);
                        this.lblDecsription.MovementMethod = LinkMovementMethod.Instance;
                    }
                    else
                    {
                        lblDecsription.Visibility = ViewStates.Gone;
                    }

                    if (string.IsNullOrEmpty(Title_))
                    {
                        lblValueTitle.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValueTitle.Text = Title_;
                    }
                    // Each contact row is toggled together with its separator view, so a hidden
                    // row leaves no stray divider.
                    if (string.IsNullOrEmpty(Phone))
                    {
                        linearPhone.Visibility = ViewStates.Gone;
                        ViewPhone.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValuePhone.Text = Phone;
                        linearPhone.Visibility = ViewStates.Visible;
                        ViewPhone.Visibility = ViewStates.Visible;
                    }

                    if (string.IsNullOrEmpty(Email))
                    {
                        linearEmail.Visibility = ViewStates.Gone;
                        ViewEmail.Visibility = ViewStates.Gone;

                    }
                    else
                    {
                        lblvalueEmail.Text = Email;
                        linearEmail.Visibility = ViewStates.Visible;
                        // The email handler is attached to the whole row, and only when an address
                        // exists. ActionSendto with a mailto: URI targets mail apps; when none is
                        // installed, ActivityNotFoundException is swallowed and only the
                        // transition runs.
                        linearEmail.Click += new System.EventHandler((object s, System.EventArgs e) =>
                        {
                            Android.Content.Intent emailIntent = new Android.Content.Intent(Android.Content.Intent.ActionSendto);
                            emailIntent.SetType("message/rfc822");
                            emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, Email);
                            emailIntent.SetData(Android.Net.Uri.Parse("mailto:" + Email));
                            emailIntent.AddFlags(Android.Content.ActivityFlags.NewTask);
                            emailIntent.AddFlags(Android.Content.ActivityFlags.MultipleTask);
                            try
                            {
                                Context.StartActivity(emailIntent);
                            }
                            catch (Android.Content.ActivityNotFoundException)
                            {

                            }
                            this.Activity.OverridePendingTransition(Resource.Animation.slide_up_in, Resource.Animation.slide_up_out);
                        });


                        ViewEmail.Visibility = ViewStates.Visible;
                    }
                    if (string.IsNullOrEmpty(Website))
                    {
                        linearsite.Visibility = ViewStates.Gone;
                        ViewSite.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValueSite.Text = Website;
                        linearsite.Visibility = ViewStates.Visible;
                        ViewSite.Visibility = ViewStates.Visible;

                    }

                    if (string.IsNullOrEmpty(FacebookProfileId))
                    {
                        linearFacebook.Visibility = ViewStates.Gone;
                        ViewFacebook.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValueFacebook.Text = FacebookProfileId;
                        linearFacebook.Visibility = ViewStates.Visible;
                        ViewFacebook.Visibility = ViewStates.Visible;
                    }

                    if (string.IsNullOrEmpty(LinkedInPublicProfileUrl))
                    {
                        linearLinkdin.Visibility = ViewStates.Gone;
                        ViewLinkdin.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValueLinkdin.Text = LinkedInPublicProfileUrl;
                        linearLinkdin.Visibility = ViewStates.Visible;
                        ViewLinkdin.Visibility = ViewStates.Visible;
                    }

                    if (string.IsNullOrEmpty(TwitterHandle))
                    {
                        linearTwitter.Visibility = ViewStates.Gone;
                        ViewTwitter.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValueTwitter.Text = TwitterHandle;
                        linearTwitter.Visibility = ViewStates.Visible;
                        ViewTwitter.Visibility = ViewStates.Visible;
                    }

                    // Instagram has no separator view, so only its row is toggled.
                    if (string.IsNullOrEmpty(Instagram))
                    {
                        linearInstagram.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        lblValueInstagram.Text = Instagram;
                        linearInstagram.Visibility = ViewStates.Visible;
                    }
                    // Interests use the same participant id and event id as the profile lookup.
                    // Each one is copied into a ParticipantInterestBaseClass for the adapter.
                    ParticipantInterestList = SQLClient.getInstance().GetParticipantIntrest(Convert.ToInt32(mContent), GlobleEventId);
                    if (ParticipantInterestList.Count > 0)
                    {
                        InterestList.Visibility = ViewStates.Visible;
                        LinkItems.Clear();
                        for (int i = 0; i < ParticipantInterestList.Count; i++)
                        {
                            LinkItems.Add(new ParticipantInterestBaseClass
                            {
                                Id = ParticipantInterestList[i].Id,
                                title = ParticipantInterestList[i].title,
                                EventId = ParticipantInterestList[i].EventId,
                                participantId = ParticipantInterestList[i].participantId
                            });
                        }
                        adapter = new ParticipantInterestStringAdapter(Activity, LinkItems);
                        InterestList.Adapter = adapter;


                        // The interest header is shown or hidden only in this branch. When the
                        // query returns no rows, the else branch hides the list but leaves the
                        // header at its layout default.
                        if (adapter.IsEmpty)
                        {
                            InterestList.Visibility = ViewStates.Gone;
                            txtInterest.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            InterestList.Visibility = ViewStates.Visible;
                            txtInterest.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        InterestList.Visibility = ViewStates.Gone;
                    }

                }
                catch (System.Exception ex)
                {
                    // Binding errors surface to the user as a short toast with the exception
                    // message.
                    Toast.MakeText(Activity, ex.Message, ToastLength.Short).Show();
                }

            }
            catch (Exception) { }
            return view;
        }

        /// <summary>
        /// Opens a note dialog holding a favorite checkbox, checked by default, and an editor
        /// prefilled with listItems.Note. Both controls share one layout params object with a 40 px
        /// top margin. Cancel closes the dialog without changes.
        /// </summary>
        private void MyNoteContainer_Click(object sender, EventArgs e)
        {
            try
            {
                FragmentActivity mActivty = this.Activity;

                AlertDialog.Builder alert = new AlertDialog.Builder(mActivty);
                alert.SetTitle(Resources.GetString(Resource.String.lblNote));

                LinearLayout linear = new LinearLayout(mActivty);
                linear.Orientation = Android.Widget.Orientation.Vertical;

                var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                layoutParams.TopMargin = 40;

                var isFavorite = new CheckBox(mActivty);
                isFavorite.Checked = true;
                isFavorite.LayoutParameters = layoutParams;
                isFavorite.Text = Resources.GetString(Resource.String.lblfavoritethisparticipant);
                linear.AddView(isFavorite);


                var note = new EditText(mActivty);
                note.LayoutParameters = layoutParams;
                note.Text = listItems.Note;
                linear.AddView(note);
                alert.SetView(linear);
                alert.SetPositiveButton(Resources.GetString(Resource.String.Save), (sndr, evnt) =>
                {
                    // A checked box marks the participant as a favorite and saves it; an unchecked
                    // box leaves the favorite flag unchanged.
                    if (isFavorite.Checked)
                    {
                        listItems.IsFavorite = true;
                        SQLClient.getInstance().UpdateParticipant(listItems, GlobleEventId);
                        txtAddToFavoritesIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.FavoriteColor));
                    }

                    // The note is saved in a second UpdateParticipant call, after the favorite
                    // write. The note icon is highlighted only when the saved text is not blank.
                    listItems.Note = note.Text;
                    SQLClient.getInstance().UpdateParticipant(listItems, GlobleEventId);
                    if (!string.IsNullOrWhiteSpace(listItems.Note))
                    {
                        txtMyNoteIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.FavoriteColor));
                    }
                    else
                    {
                        txtMyNoteIcon.SetTextColor(Color.White);
                    }

                    // ActiveNetworkInfo is null with no network. In that case only the local
                    // database holds the change and no post is attempted.
                    var connectivityManager = (ConnectivityManager)Context.GetSystemService(Android.Content.Context.ConnectivityService);
                    var activeConnection = connectivityManager.ActiveNetworkInfo;
                    if ((activeConnection != null) && activeConnection.IsConnected)
                    {
                        // The state post runs on a background task that is not awaited, so its
                        // result or failure does not reach this handler or the UI.
                        System.Threading.Tasks.Task.Run(() => new StateManager(new StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(),
                            APIClient.UserStateBaseUrl, "YOUR_USER_STATE_KEY")).PostStateEntityToServer(AuthToken, GlobleEventId));
                    }
                });
                alert.SetNegativeButton(Resources.GetString(Resource.String.lblcancel), (sndr, evnt) =>
                {
                });
                alert.Show();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Toggles the favorite flag on listItems, saves it, recolors the star and announces the
        /// add or remove through Util.AnnounceTheEvent. It then posts user state the same way as
        /// the note handler when a network is active. A null listItems throws inside the try and
        /// nothing changes.
        /// </summary>
        private void FavoritesContainer_Click(object sender, EventArgs e)
        {
            try
            {
                if (!listItems.IsFavorite)
                {
                    listItems.IsFavorite = true;
                    SQLClient.getInstance().UpdateParticipant(listItems, GlobleEventId);
                    txtAddToFavoritesIcon.SetTextColor(Util.GetColorEx(Activity, Resource.Color.FavoriteColor));
                    Util.AnnounceTheEvent(Activity, Context.Resources.GetString(Resource.String.lblItemAddedToFavorites));
                }

                else
                {
                    listItems.IsFavorite = false;
                    SQLClient.getInstance().UpdateParticipant(listItems, GlobleEventId);
                    txtAddToFavoritesIcon.SetTextColor(Color.White);
                    Util.AnnounceTheEvent(Activity, Context.Resources.GetString(Resource.String.lblItemRemovedFromFavorites));
                }

                var connectivityManager = (ConnectivityManager)Context.GetSystemService(Android.Content.Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                if ((activeConnection != null) && activeConnection.IsConnected)
                {
                    System.Threading.Tasks.Task.Run(() => new StateManager(new StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(),
                                    APIClient.UserStateBaseUrl, "YOUR_USER_STATE_KEY")).PostStateEntityToServer(AuthToken, GlobleEventId));
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Saves the participant id so a recreated fragment restores the same profile in
        /// OnCreateView.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(KEY_CONTENT, mContent);
        }
    }
}
