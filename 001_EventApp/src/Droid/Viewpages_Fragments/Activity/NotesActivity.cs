/*
 * Lists the participant's notes for the current event from the local SQL store and lets the user
 * open, add or delete them. OnCreate reads the event id from secure storage and the participant
 * from the database, wires the header, list and handlers, then loads the list; OnResume reloads it
 * each time the screen returns. SetValuesFromDatabase copies the stored notes into tableItems,
 * which both the list click and the context menu index by position. Deleting from the long-press
 * menu removes the note by id and reloads, so the list, adapter and positions stay in step.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using EventApp.HelperClasses;

namespace EventApp
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Label = "")]
    public class NotesActivity : BaseActivity
    {
        /// <summary>
        /// The adapter is built over this same list, so list positions from clicks and context
        /// menus index straight into it.
        /// </summary>
        readonly List<NotesBaseClass> tableItems = new List<NotesBaseClass>();
        TextView lblMainHeaderTitle, txtBackArrow, emptyList, txtAddNotes;
        ListView NoteListView;
        RelativeLayout RelativeTopNav;
        string GlobleEventId = string.Empty;
        string ParticipantEmailId = string.Empty;
        /// <summary>
        /// Raw rows from the last database query, copied into tableItems.
        /// </summary>
        List<Models.Notes> ListViewNotes;
        private NotesAdapter adapter;
		/// <summary>
		/// Stays 0 when there is no participant record or its id is 0; notes are then queried with
		/// participant id 0.
		/// </summary>
		private int ParticipantId;


		protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SlidingMenu.Mode = SlidingMenuSharp.MenuMode.Left;
            SlidingMenu.TouchModeAbove = SlidingMenuSharp.TouchMode.Fullscreen;
            SetContentView(Resource.Layout.NotesActivity);

            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            GlobleEventId = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId"));
            // A null record and a record with id 0 end the same way: ParticipantId 0 and an empty
            // email.
            var participantInfo = SQLClient.getInstance().GetParticipantInformation();
			if (participantInfo != null)
			{
				Console.Error.WriteLine("part Id" + participantInfo.participantId.ToString() + "-----");
                if (participantInfo.participantId != 0)
                {
                    ParticipantEmailId = participantInfo.Email;
                    ParticipantId = participantInfo.participantId;
                }
            }
            else
            {
                ParticipantId = 0;
                ParticipantEmailId = string.Empty;
			}
			txtBackArrow = FindViewById<TextView>(Resource.Id.txtBackIcon);
            lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.ProgramTitle);
            // The right-hand header icon serves as the add-note button.
            txtAddNotes = FindViewById<TextView>(Resource.Id.txtRightIcon3);
            NoteListView = FindViewById<ListView>(Resource.Id.listview);
            emptyList = FindViewById<TextView>(Resource.Id.empty);
            emptyList.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
            RelativeTopNav = FindViewById<RelativeLayout>(Resource.Id.RelativeTopNav);
            lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            txtBackArrow.Text = "\uf0c9";
            // Both icon texts are glyphs drawn with the icon font set on the neighbouring lines.
            txtAddNotes.Text = "\uf067";
            txtAddNotes.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            txtAddNotes.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            lblMainHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

            txtBackArrow.Click += (sender, e) =>
            {
                Toggle();
            };
            // Opens the note editor for a new note, sliding in from the bottom.
            txtAddNotes.Click += (sender, e) =>
            {
                Intent intent = new Intent(this, typeof(AddNotesActivity));
                intent.PutExtra("NoteId_", "0");
                StartActivity(typeof(AddNotesActivity));
                OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.hold);
            };
            // Tapping a row opens that note in the editor.
            NoteListView.ItemClick += new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(OnListItemClick);

            ImageView image_statusbar = FindViewById<ImageView>(Resource.Id.statusBar);
            Point navBarSize = Util.GetNavigationBarSize(Application.Context);
            image_statusbar.LayoutParameters.Height = navBarSize.Y;
            // First load, run only after all views have been found.
            SetValuesFromDatabase();
		}

		protected override void OnResume()
        {
            base.OnResume();
            // OnCreate returns to the framework at its first pending await, so OnResume can run
            // before the views exist; the null check skips that early load, and OnCreate loads the
            // list itself at its end.
            if (NoteListView != null)
                SetValuesFromDatabase();
        }

        public void SetValuesFromDatabase()
        {
            try
            {
                // The stored event id string is converted to an int for the query; any failure
                // here lands in the catch and keeps the earlier list.
                ListViewNotes = SQLClient.getInstance().GetNotesList(Convert.ToInt32(GlobleEventId), ParticipantId);
                // Cleared and refilled rather than replaced, so the adapter below and the click
                // handlers share one list.
                tableItems.Clear();
                for (int i = 0; i < ListViewNotes.Count; i++)
                {
                    tableItems.Add(new NotesBaseClass()
                    {
                        NoteId = ListViewNotes[i].NoteId,
                        EventId = ListViewNotes[i].EventId,
                        ParticipantId = ListViewNotes[i].ParticipantId,
                        NoteDescription = ListViewNotes[i].NoteDescription,
                        CurrentDate = ListViewNotes[i].CurrentDate,
                        IsRead = ListViewNotes[i].IsRead
                    });
                }
                // A new adapter is bound on each reload.
                adapter = new NotesAdapter(this, tableItems);
                NoteListView.Adapter = adapter;

                // No notes shows the empty label in place of the list.
                if (adapter.IsEmpty)
                {
                    NoteListView.Visibility = Android.Views.ViewStates.Gone;
                    emptyList.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    NoteListView.Visibility = Android.Views.ViewStates.Visible;
                    emptyList.Visibility = Android.Views.ViewStates.Gone;
                }
                // Registers the list so a long press on a row opens the menu built in
                // OnCreateContextMenu.
                RegisterForContextMenu(NoteListView);
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "set value from database" + ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Builds the long-press menu only for the notes list, one entry per string in the menu
        /// array, with each entry's id equal to its index. With two strings the ids are 0 and 1,
        /// and OnContextItemSelected acts only on id 0.
        /// </summary>
        public override void OnCreateContextMenu(Android.Views.IContextMenu menu, Android.Views.View v, Android.Views.IContextMenuContextMenuInfo menuInfo)
        {
            try
            {
                if (v.Id == Resource.Id.listview)
                {
                    var info = (Android.Widget.AdapterView.AdapterContextMenuInfo)menuInfo;
                    menu.SetHeaderTitle("Option");
                    String[] menuItems = Resources.GetStringArray(Resource.Array.menu);
                    for (int i = 0; i < menuItems.Length; i++)
                    {
                        menu.Add(0, i, i, menuItems[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        

        public override bool OnContextItemSelected(Android.Views.IMenuItem item)
        {
            try
            {
                // The position in the menu info is the long-pressed row and indexes tableItems.
                var info = (Android.Widget.AdapterView.AdapterContextMenuInfo)item.MenuInfo;
                NotesBaseClass targetItem = tableItems[info.Position];

                // Item 0, the first menu string, deletes the note; other items do nothing but are
                // still reported as handled.
                if (item.ItemId==0)
                {
                    // Deletes by note id, then reloads so the list and its positions match the
                    // database again.
                    SQLClient.getInstance().deleteNotesById(targetItem.NoteId);
                    SetValuesFromDatabase();
                }
                
                return true;
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the selection is still reported as handled.
                Console.WriteLine(ex.Message);
                return true;
            }
        }

        protected void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            try
            {
                NotesBaseClass targetItem = tableItems[e.Position];
                Intent intent = new Intent(this, typeof(AddNotesActivity));
                // The editor receives the note id as a string under the NoteId_ key.
                intent.PutExtra("NoteId_", targetItem.NoteId.ToString());
                StartActivity(intent);
                OverridePendingTransition(Resource.Animation.abc_slide_in_bottom, Resource.Animation.hold);
            } catch (Exception ex)
            {
                Toast.MakeText(this, "Notes list click : " + ex.Message, ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Back opens or closes the sliding menu instead of leaving the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            Toggle();
        }

    }
}
