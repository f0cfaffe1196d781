/*
 * Runs a full-text search screen. OnCreate reads the current event id from secure storage,
 * prepares the search index for that event through SQLClient.FillFTS, and then binds views,
 * applies colours and attaches handlers, in that order. Each non-empty query replaces
 * listprogramname with SearchFTS results and binds a new FullTextSearchListAdapter to the
 * sticky-header list. A tap reads the same list by position and opens a detail activity chosen by
 * the item's VTType. The cancel label closes the screen with a custom transition, and tapping the
 * root layout hides the keyboard.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using EventApp.Adapter;
using EventApp.Core.VirtualTableModels;
using EventApp.HelperClasses;
using StickyListHeaders;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace EventApp
{
    /// <summary>
    /// Locks the screen to portrait, resizes the layout when the soft keyboard opens, and keeps the
    /// keyboard hidden when the screen first appears.
    /// </summary>
    [Activity(Theme = "@style/Theme.MyAppTheme",
              ScreenOrientation = ScreenOrientation.Portrait,
              WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden)]
    public class FullTextSearchActivity : AppCompatActivity
    {
        SearchView searchView;
        TextView txtcancelsearch;
        LinearLayout linSearchrootlayout;
        LinearLayout linTopbarsearch;
        LinearLayout searchviewplate;
        StickyListHeadersListView searchlistview;
        FullTextSearchListAdapter adapter;
        ImageView searchimageicon;
        ImageView msearchcloseicon;
        SearchView.SearchAutoComplete searchAutoComplete;
        CardView searchcardView;

        /// <summary>
        /// Shared by the query handler, which fills it and builds the adapter from it, and by the
        /// item-click handler, which indexes it by list position; both read the same list so that a
        /// tapped position maps to the record shown there.
        /// </summary>
        List<ProgramVT> listprogramname;
        int ParticipantId = 0;
        int GlobleEventId = 0;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.FullTextSearchView);
            var appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            // Convert.ToInt32 turns a null stored string into 0 and throws FormatException for
            // non-numeric text; both .Result calls block the UI thread until storage answers.
            GlobleEventId = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result);
            // The search data is prepared for this event before any query can run, so later
            // SearchFTS calls search only what was prepared here.
            SQLClient.getInstance().FillFTS(GlobleEventId);
            // Views must be bound first, because SetColors and HandleClicks dereference the fields
            // that InitializeViews assigns.
            InitializeViews();
            SetColors();
            HandleClicks();
        }

        private void InitializeViews()
        {
            listprogramname = new List<ProgramVT>();
            searchView = FindViewById<SearchView>(Resource.Id.searchviewofsearchActivity);
            txtcancelsearch = FindViewById<TextView>(Resource.Id.txtcancelsearch);
            linSearchrootlayout = FindViewById<LinearLayout>(Resource.Id.linSearchrootlayout);
            linTopbarsearch = FindViewById<LinearLayout>(Resource.Id.linTopbarsearch);
            searchlistview = FindViewById<StickyListHeadersListView>(Resource.Id.searchlistview);
            searchimageicon = FindViewById<ImageView>(Resource.Id.searchimageicon);
            searchviewplate = FindViewById<LinearLayout>(Resource.Id.searchviewplate);
            msearchcloseicon = FindViewById<ImageView>(Resource.Id.searchcloseicon);
            searchAutoComplete = FindViewById<SearchView.SearchAutoComplete>(Resource.Id.search_src_text);
            searchcardView = FindViewById<CardView>(Resource.Id.card_view_forsearch);
            // Replaces the empty list created above with the fixed records from Data(), so a tap
            // before the first query indexes these records.
            listprogramname = Data();
        }

        /// <summary>
        /// Returns sixteen fixed records: three Program, three Information, three Participant, four
        /// Dialogue and three MyInformation. rowid runs from 0 to 15 in the order the records are
        /// added. programItemId is grouped by type in hundreds, for example 101-103 for Program and
        /// 401-404 for Dialogue. Being static, it touches no activity state.
        /// </summary>
        public static List<ProgramVT> Data()
        {
            var items = new List<ProgramVT>();

            ProgramVT l1v2 = new ProgramVT { type = VTType.Program, rowid = 0, programItemId = 101, Title = "Gathering at Airport", Description = "It is a long established fact that a reader will be distracted by the readable content of a page when looking at its layout. The point of using Lorem Ipsum is that it has a more-or-less normal distribution of letters, as opposed to using 'Content here, content here', making it look like readable English.", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l1v3 = new ProgramVT { type = VTType.Program, rowid = 1, programItemId = 102, Title = "Hotel Information", Description = "Many desktop publishing packages and web page editors now use Lorem Ipsum as their default model text, and a search for 'lorem ipsum' will uncover many web sites still in their infancy. Various versions have evolved over the years, sometimes by accident, sometimes on purpose.", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l1v4 = new ProgramVT { type = VTType.Program, rowid = 2, programItemId = 103, Title = "Things to do in Barcelona such that it will be memorable", Description = "Contrary to popular belief, Lorem Ipsum is not simply random text. It has roots in a piece of classical Latin literature from 45 BC, making it over 2000 years old. Richard McClintock, a Latin professor at Hampden-Sydney College in Virginia, looked up one of the more obscure Latin words, consectetur, from a Lorem Ipsum passage, and going through the cites of the word in classical literature, discovered the undoubtable source.", IconUrl = "", StartDate = default(DateTime) };

            ProgramVT l2v6 = new ProgramVT { type = VTType.Information, rowid = 3, programItemId = 201, Title = "Transportation at Hotel", Description = "There are many variations of passages of Lorem Ipsum available, but the majority have suffered alteration in some form, by injected humour, or randomised words which don't look even slightly believable.", IconUrl = "https://media.eventcdn.example/appl1/fa-newspaper-o_6457A6_ffffff.png", StartDate = default(DateTime) };
            ProgramVT l2v7 = new ProgramVT { type = VTType.Information, rowid = 4, programItemId = 202, Title = "Arriving at Barcelona Airport", Description = "If you are going to use a passage of Lorem Ipsum, you need to be sure there isn't anything embarrassing hidden in the middle of text. All the Lorem Ipsum generators on the Internet tend to repeat predefined chunks as necessary, making this the first true generator on the Internet.", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l2v8 = new ProgramVT { type = VTType.Information, rowid = 5, programItemId = 203, Title = "Guided Lounge Bar tour and look like a pretty awsome place to dine in for the best view", Description = "It uses a dictionary of over 200 Latin words, combined with a handful of model sentence structures, to generate Lorem Ipsum which looks reasonable. The generated Lorem Ipsum is therefore always free from repetition, injected humour, or non-characteristic words etc.", IconUrl = "https://media.eventcdn.example/appl1/t_5ba1ce2b-dc1c-45e6-9fe4-8ea20af1f10e.png", StartDate = default(DateTime) };

            // Participant records leave Title empty and carry the person in FirstName and
            // LastName, with free text in Description.
            ProgramVT l3v8 = new ProgramVT
            {
                type = VTType.Participant,
                rowid = 6,
                programItemId = 301,
                Title = "",
                Description = "Software Developer",
                FirstName = "Alex",
				LastName = "Morgan",
                IconUrl = "https://media-dev.eventcdn.example/appl1/818db3f1-c4e7-435b-a511-60a05304049e.jpg",
                StartDate = default(DateTime)
            };
            ProgramVT l3v9 = new ProgramVT
            {
                type = VTType.Participant,
                rowid = 7,
                programItemId = 302,
                Title = "",
                Description = "www.facebook.com/SampleUser",
                FirstName = "Jordan",
				LastName = "Reed",
                IconUrl = "https://media.eventcdn.example/appl1/t_2d50e427-15a2-42dc-afd4-9419b421f643.jpg",
                StartDate = default(DateTime)
            };
            ProgramVT l3v10 = new ProgramVT
            {
                type = VTType.Participant,
                rowid = 8,
                programItemId = 303,
                Title = "",
                Description = "I am a engineer and no one can measure my potential",
                FirstName = "Sam",
				LastName = "Taylor",
                IconUrl = "",
                StartDate = default(DateTime)
            };

            // Dialogue records also set dialogueType, and each of these four uses a different
            // DialogueType value.
            ProgramVT l4v1 = new ProgramVT { type = VTType.Dialogue, dialogueType= DialogueType.ChoiceAction, rowid = 9, programItemId = 401, Title = "Which is yoour favorite color ?", Description = "It is a long established fact that a reader will be distracted by the readable content of a page when looking at its layout. The point of using Lorem Ipsum is that it has a more-or-less normal distribution of letters", IconUrl = "https://media-dev.eventcdn.example/appl1/818db3f1-c4e7-435b-a511-60a05304049e.jpg", StartDate = default(DateTime) };
            ProgramVT l4v2 = new ProgramVT { type = VTType.Dialogue, dialogueType = DialogueType.TextAction, rowid = 10, programItemId = 402, Title = "Write a brief description about yourself and also let us know what you like about this event in detail", Description = "Many desktop publishing packages and web page editors now use Lorem Ipsum as their default model text, and a search for 'lorem ipsum' will uncover many web sites still in their infancy. Various versions have evolved over the years, sometimes by accident, sometimes on purpose.", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l4v3 = new ProgramVT { type = VTType.Dialogue, dialogueType = DialogueType.CorrectAnswerChoice, rowid = 11, programItemId = 403, Title = "Which is your favorite city", Description = "", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l4v4 = new ProgramVT { type = VTType.Dialogue, dialogueType = DialogueType.NoAction, rowid = 12, programItemId = 404, Title = "This is the survey to make sure that how it looks in search view", Description = "It uses a dictionary of over 200 Latin words, combined with a handful of model sentence structures, to generate Lorem Ipsum which looks reasonable", IconUrl = "", StartDate = default(DateTime) };

            ProgramVT l5v1 = new ProgramVT { type = VTType.MyInformation, rowid = 13, programItemId = 501, Title = "Hotel Information", Description = "Hotel Freys", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l5v2 = new ProgramVT { type = VTType.MyInformation, rowid = 14, programItemId = 502, Title = "Flight Information", Description = "Finair", IconUrl = "", StartDate = default(DateTime) };
            ProgramVT l5v3 = new ProgramVT { type = VTType.MyInformation, rowid = 15, programItemId = 503, Title = "Meal Information", Description = "Vegetation", IconUrl = "", StartDate = default(DateTime) };

            // The add order fixes the list order and matches the rowid values set above.
            items.Add(l1v2);
            items.Add(l1v3);
            items.Add(l1v4);

            items.Add(l2v6);
            items.Add(l2v7);
            items.Add(l2v8);

            items.Add(l3v8);
            items.Add(l3v9);
            items.Add(l3v10);

            items.Add(l4v1);
            items.Add(l4v2);
            items.Add(l4v3);
            items.Add(l4v4);

            items.Add(l5v1);
            items.Add(l5v2);
            items.Add(l5v3);
            return items;
        }

        /// <summary>
        /// Handlers are attached once here; the query handler is the only place that reloads
        /// listprogramname and the adapter.
        /// </summary>
        private void HandleClicks()
        {
            searchlistview.ItemClick += Searchlistview_ItemClick;
            txtcancelsearch.Click += Txtcancelsearch_Click;
            linSearchrootlayout.Click += LinSearchrootlayout_Click;
            searchView.QueryTextChange += SearchView_QueryTextChange;

        }

        /// <summary>
        /// Starts with an intent for ProgramDetailActivity carrying ProgramId, and the switch
        /// replaces it for Information, Participant, Dialogue and MyInformation. Program and any
        /// other type keep the default. For example, a Participant with programItemId 302 opens
        /// ParticipantDetailsSlideActivity with ParticipantId "302".
        /// </summary>
        private void Searchlistview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ProgramVT S = listprogramname[e.Position];
            var Intent = new Intent(this, typeof(ProgramDetailActivity));
            Intent.PutExtra("ProgramId", S.programItemId.ToString());
            switch (S.type)
            {
                case VTType.Information:
                    var information = SQLClient.getInstance().GetItemFromCustomCategories(S.programItemId);
                    // Loads the category item from the database. A ContentType of exactly
                    // "ExternalUrl" opens the web-view detail and any other value opens the
                    // list-page detail. Both receive the same three extras below.
                    Intent = new Intent(this, information.ContentType == "ExternalUrl" ? typeof(InformationItemDetailWebViewActivity) : typeof(InformationItemDetailListPageActivity));
                    Intent.PutExtra("subId", S.programItemId.ToString());
                    Intent.PutExtra("InfoTitle", information.Name);
                    Intent.PutExtra("ExternalUrl", information.ContentUrl);
                    break;
                case VTType.Participant:
                    Intent = new Intent(this, typeof(ParticipantDetailsSlideActivity));
                    Intent.PutExtra("ParticipantId", S.programItemId.ToString());
                    break;
                case VTType.Dialogue:
                    Intent = new Intent(this, typeof(DialoguesDetailActivity));
                    // The group name comes from a database lookup of the dialogue by its id; the
                    // same id is passed as NotificationId.
                    Intent.PutExtra("GroupName", SQLClient.getInstance().GetItemFromDialogues(S.programItemId).Group);
                    Intent.PutExtra("NotificationId", S.programItemId.ToString());
                    break;
                case VTType.MyInformation:
                    // A fresh intent with no extras replaces the default, so the ProgramId extra
                    // set earlier is not carried over.
                    Intent = new Intent(this, typeof(MyInformationActivity));
                    break;
            }
            StartActivity(Intent);
        }
        /// <summary>
        /// Handles every change of the query text, including each keystroke and clearing.
        /// </summary>
        private void SearchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            if (String.IsNullOrEmpty(e.NewText))
            {
                // Detaching the adapter empties the visible list, but listprogramname keeps the
                // previous results.
                searchlistview.Adapter = null;
            }
            else
            {
                listprogramname.Clear();
                // Each non-empty change runs a new full-text query and builds a new adapter over
                // the returned list.
                listprogramname = SQLClient.getInstance().SearchFTS(e.NewText);
                adapter = new FullTextSearchListAdapter(this, listprogramname);
                searchlistview.Adapter = adapter;
            }
            // The adapter is null until the first non-empty query, so the null-conditional call
            // skips it then; after a clear it still notifies the last adapter, which is no longer
            // attached.
            adapter?.NotifyDataSetChanged();
        }

        private void SetColors()
        {
            // The root uses a fixed light grey, while the top bar and its icons, hint and cancel
            // text follow the theme colours held in Utils.
            linSearchrootlayout.SetBackgroundColor(Color.ParseColor("#f1f1f1"));
            linTopbarsearch.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            SetupSearchViewBackground();
            txtcancelsearch.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            searchimageicon.SetColorFilter(Color.ParseColor(Utils.topNavForegroundColor));
            msearchcloseicon.SetColorFilter(Color.ParseColor(Utils.topNavForegroundColor));
            searchAutoComplete.SetHintTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            // The typed text is fixed to black whatever the theme foreground is.
            searchAutoComplete.SetTextColor(Color.Black);
            // Removing the plate background leaves the rounded card from SetupSearchViewBackground
            // as the only visible search background.
            searchviewplate.Background = null;
        }
        /// <summary>
        /// Fills the search card with a rounded rectangle in the top-bar foreground colour at alpha
        /// 26 of 255, about 10% opacity. For example, a foreground of "#FFFFFF" gives red, green
        /// and blue 255, so the fill is Argb(26, 255, 255, 255). Color.ParseColor throws if the
        /// theme string is not a valid colour.
        /// </summary>
        private void SetupSearchViewBackground()
        {
            GradientDrawable buttonDrawable = new GradientDrawable();
            buttonDrawable.SetShape(ShapeType.Rectangle);
            var red = Color.GetRedComponent(Color.ParseColor(Utils.topNavForegroundColor));
            var blue = Color.GetBlueComponent(Color.ParseColor(Utils.topNavForegroundColor));
            var green = Color.GetGreenComponent(Color.ParseColor(Utils.topNavForegroundColor));
            buttonDrawable.SetColor(Color.Argb(26, red, green, blue));
            buttonDrawable.SetCornerRadius(30f);
            searchcardView.SetBackgroundDrawable(buttonDrawable);
        }

        private void LinSearchrootlayout_Click(object sender, EventArgs e)
        {
            HideKeyboard();
        }

        private void Txtcancelsearch_Click(object sender, EventArgs e)
        {
            // Finish is called first, and the override then replaces the default exit animation
            // with the blink and slide-right resources.
            Finish();
            OverridePendingTransition(Resource.Animation.blinktwice, Resource.Animation.exittoright);
        }

        /// <summary>
        /// Uses the decor view's window token so the keyboard closes whichever view has focus; any
        /// exception from the service lookup or the call is swallowed.
        /// </summary>
        private void HideKeyboard()
        {
            try
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(Window.DecorView.RootView.WindowToken, HideSoftInputFlags.None);
            }
            catch (Exception)
            {

            }
        }
    }
}
