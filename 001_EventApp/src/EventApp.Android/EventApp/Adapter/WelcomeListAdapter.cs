/*
 * Shows the user's subscribed apps, each with its name, icon and a remove glyph, and removes an
 * app once the user confirms. GetView tags each remove glyph with its row position and sets this
 * adapter as the click listener. OnClick reads that position back and asks for confirmation. On
 * delete, it reloads the app list from the launcher database and clears the app's stored
 * preferences. It then removes the app from the subscribed apps and asks the owning activity to
 * reload. Count, GetItem and GetView all read AllItems, which OnClick replaces with a fresh
 * database read.
 */
namespace EventApp.Adapter
{
    #region Using Directives

    using Android.App;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using EventApp.CustomAndHud;
    using EventApp.HelperClasses;
    using RenleDex.LauncherLib;
    using RenleDex.LauncherLib.DB;
    using RenleDex.LauncherLib.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;


    #endregion

    class WelcomeListAdapter : ArrayAdapter, IFilterable, View.IOnClickListener
    {
        #region Private variables

        LayoutInflater inflater;
        /// <summary>
        /// Public, and replaced during a delete; the rows shown follow whichever list it currently
        /// holds.
        /// </summary>
        public List<MySubscribedApp> AllItems;
        Activity _context;
        #endregion


        #region WelcomeListAdapter Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EventApp.Adapter.WelcomeListAdapter"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="txtViewResourceId">Txt view resource identifier.</param>
        /// <param name="items">Items.</param>
        public WelcomeListAdapter(Activity context, int txtViewResourceId, List<MySubscribedApp> items) : base(context, txtViewResourceId, items)
        {
            _context = context;
            inflater = context.LayoutInflater;
            AllItems = items;
        }

        #endregion

        #region implemented abstract members of BaseAdapter

        public override int Count
        {
            get
            {
                return AllItems.Count;
            }
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <returns>The item.</returns>
        /// <param name="position">Position.</param>
        public override Java.Lang.Object GetItem(int position)
        {
            // Returns only the app's name as the item, not the app object.
            return AllItems.ElementAt(position).Name;
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="position">Position.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MyViewHolder holder = null;
            View v = convertView;

            // A recycled view without a MyViewHolder in its Tag is treated as no view, and a new
            // row is inflated.
            if (v != null)
            {
                holder = v.Tag as MyViewHolder;
            }
            if (holder == null)
            {
                holder = new MyViewHolder();
               
                     // Inflated without a parent, so the layout parameters on the row's root are
                     // not resolved against the list.
                     v = inflater.Inflate(Resource.Layout.ListRow, null);
                
                holder.EventListRowLayout = v.FindViewById<LinearLayout>(Resource.Id.eventlist_row_layout);
                holder.lblEventTitle = v.FindViewById<TextView>(Resource.Id.event_title);
                holder.imgEvent = v.FindViewById<ImageView>(Resource.Id.event_imageview);
                holder.txtDetailArrow = v.FindViewById<TextView>(Resource.Id.txtDetailArrow);
                v.Tag = holder;
            }
            holder.lblEventTitle.SetTextColor(_context.GetColorEx(Resource.Color.Schedule_Title_Text_Color));
            v.Tag = holder;
            holder.txtDetailArrow.SetTypeface(FontFactory.GetFontAwesome(_context), TypefaceStyle.Normal);
            holder.txtDetailArrow.SetTextColor(Color.ParseColor("#525252"));
            holder.txtDetailArrow.Text = "\uF057";

            holder.txtDetailArrow.Visibility = ViewStates.Visible;
            // Every row shares this adapter as its click listener, and OnClick tells rows apart by
            // the tag set at the end of GetView.
            holder.txtDetailArrow.SetOnClickListener(this);

            holder.lblEventTitle.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
            holder.lblEventTitle.Text = AllItems[position].Name;

            // Errors from image loading are written to the console, and the row is still returned.
            try
            {
                if (string.IsNullOrEmpty(AllItems[position].IconUrl))
                {
                    // Invisible rather than Gone keeps the image's space in the row, and the
                    // empty-photo drawable is set in place of an icon.
                    holder.imgEvent.Visibility = ViewStates.Invisible;
                    holder.imgEvent.SetImageResource(Resource.Drawable.emptyPhoto);
                }
                else
                {
                    holder.imgEvent.Visibility = ViewStates.Visible;

                    MyApp.picassoWithCache.Load(AllItems[position].IconUrl).Placeholder(Resource.Drawable.emptyPhoto).Into(holder.imgEvent);
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message);
            }

            // The position is stored using the glyph's own id as the key, and OnClick reads it
            // back with that same key. Binding a recycled row overwrites it with the new position.
            holder.txtDetailArrow.SetTag(holder.txtDetailArrow.Id, position);
            return v;
        }
        #endregion

        //Click event for the remove icon of an app row
        public void OnClick(View v)
        {
            // Only clicks on the remove glyph are handled.
            if (v.Id == Resource.Id.txtDetailArrow)
            {
                // Unboxes the row position stored by GetView.
                int position = (int)v.GetTag(v.Id);

                AlertDialog adDialog = null;
                adDialog = new AlertDialog.Builder(_context).Create();
                adDialog.SetTitle("");
                adDialog.SetMessage(_context.Resources.GetString(Resource.String.deleteMessageString));
                // Not cancelable, so the dialog closes only through its two buttons.
                adDialog.SetCancelable(false);
                adDialog.SetButton(_context.Resources.GetString(Resource.String.deleteString), (s, arg) =>
                {
                    // A progress indicator stays up while the removal runs and is dismissed at the
                    // end of the work.
                    CustomAndHudDialog.Shared.Show(_context, _context.Resources.GetString(Resource.String.progressTitleString));
                    // The async lambda runs on the UI thread, and the awaited storage read frees
                    // that thread while the read is pending.
                    _context.RunOnUiThread(async () =>
                    {
                        // AllItems is reloaded before indexing, so the position is applied to the
                        // fresh list and not to the one the row was bound from.
                        AllItems = LauncherSQLClient.getInstance().GetMyAllApps();

                        // The encrypted app id goes through Convert.ToInt32 for the storage calls,
                        // which throws unless it is numeric text.
                        string appId = AllItems[position].EncryptedAppId;

                        string eventIDStr = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(Convert.ToInt32(appId), "GlobalEventId"));

                        // The app's preferences are cleared before removal is attempted, whatever
                        // its outcome.
                        AndroidSecureStorage.GetInstance().DeleteAllPreferencesForApp(Convert.ToInt32(appId), eventIDStr);

                        // Only when removal succeeds is the entry dropped from AllItems and a
                        // reload requested. The cast throws if the adapter's activity is not a
                        // WelcomeActivity.
                        if (LauncherApp.getInstance().DeleteAppFromMyApps(appId))
                        {
                            AllItems.RemoveAt(position);
                            ((WelcomeActivity)_context).reloadApps();
                        }
                        // The dialog and the progress indicator close whether or not the removal
                        // succeeded.
                        adDialog.Hide();
                        adDialog.Cancel();
                        CustomAndHudDialog.Shared.Dismiss();
                    });
                });

                // Cancel only closes the dialog, leaving the apps and stored data unchanged.
                adDialog.SetButton2(_context.Resources.GetString(Resource.String.cancelString), (s, arg) =>
                {
                    _context.RunOnUiThread(() =>
                    {
                        adDialog.Hide();
                        adDialog.Cancel();
                    });

                });

                adDialog.Show();
            }
        }

        /// <summary>
        /// Cache of one row's views, kept in that row's Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView lblEventTitle { get; set; } //It Shows the title of newly added events into list.
            public ImageView imgEvent { get; set; } //It Shows the image of newly added event into list.
            public LinearLayout EventListRowLayout { get; set; }
            public TextView txtDetailArrow { get; set; }
        }
    }
}
