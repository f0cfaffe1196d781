using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Net;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;

namespace EventApp
{
    // The "All" tab of the program: every program of the event by day, a day's programs of one track folded into
    // one track row (its name and number of items, opening the track), each program with its my-program star.
    public class ProgramTabAll : ArrayAdapter<ProgramItem>, PinnedSectionListView.PinnedSectionListAdapter
    {
        // The program screen refreshes its tag filter when the programs were read again from the server.
        public interface IUpdateProgramTags
        {
            void UpdateProgramTagsList();
        }

        public static event Action<string> RefreshProgramCount;

        private Activity _context;
        private List<Programs> listItems = new List<Programs>();
        private int GlobleEventId;
        private string AuthToken;

        // state 1: the programs stored on the device; state 2: read them from the server first.
        public ProgramTabAll(Activity context, int state) : base(context, state)
        {
            _context = context;
            SetValues(context, state);
        }

        public async Task SetValues(Activity context, int state)
        {
            try
            {
                _context = context;
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                GlobleEventId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")));

                SetValuesFromDatabase();
                if (state == 2)
                {
                    var connectivityManager = (ConnectivityManager)_context.GetSystemService(Android.Content.Context.ConnectivityService);
                    var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                    {
                        await GetProgramsFromAPI();
                    }
                    else
                    {
                        CustomAndHudDialog.Shared.Dismiss();
                        Toast.MakeText(_context, _context.Resources.GetString(Resource.String.offline), ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Logger.PrintErrorMessage("All programs Error : " + ex?.Message);
            }
        }

        private async Task GetProgramsFromAPI()
        {
            string result = await APIClient.getInstance().GetPrograms(AuthToken, GlobleEventId, "AllProgram");
            if (result == Constants.ResponseStatusTypes.Success)
            {
                var stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_DEVICE_KEY"));
                await stateManager.GetStateEntityFromServer(AuthToken, GlobleEventId);
            }
            _context.RunOnUiThread(() =>
            {
                CustomAndHudDialog.Shared.Dismiss();
                if (result == Constants.ResponseStatusTypes.Success)
                {
                    SetValuesFromDatabase();
                    NotifyDataSetChanged();
                    (_context as IUpdateProgramTags)?.UpdateProgramTagsList();
                }
            });
        }

        public void SetValuesFromDatabase()
        {
            try
            {
                listItems = SQLClient.getInstance().GetProgramList(GlobleEventId).OrderBy(x => x.dateTime).ThenBy(x => x.Title).ToList();
                var menuItem = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
                Clear();

                int listPosition = 0;
                int sectionPosition = -1;
                int count = 1;
                string previousSection = null;
                var tracksShown = new HashSet<string>();
                Utils.programPos = 0;
                bool todayFound = false;

                foreach (var program in listItems)
                {
                    if (Utils.ShowProgramsInLocalTimeZone && menuItem != null)
                    {
                        program.StartDate = TimeZoneHelper.GetLocalDateTime(program.StartDate, menuItem.TimeZoneIanaName);
                        program.EndDate = TimeZoneHelper.GetLocalDateTime(program.EndDate, menuItem.TimeZoneIanaName);
                    }

                    string section = program.StartDate.ToString("ddd dd MMM");
                    if (section != previousSection)
                    {
                        sectionPosition++;
                        if (!todayFound && program.StartDate.Date >= DateTime.Now.Date)
                        {
                            Utils.programPos = listPosition;
                            todayFound = true;
                        }
                        var sectionItem = new ProgramItem(ProgramItem.SECTION, section, Resource.Drawable.headerbackground);
                        sectionItem.sectionPosition = sectionPosition;
                        sectionItem.listPosition = listPosition++;
                        Add(sectionItem);
                        previousSection = section;
                        tracksShown.Clear();
                    }

                    string time = DateFormat.Is24HourFormat(_context) ? program.StartDate.ToString("HH:mm") : program.StartDate.ToString("hh:mm tt");
                    string noOfItems = string.Empty;
                    string title = program.Title;
                    if (!string.IsNullOrEmpty(program.Track))
                    {
                        if (!tracksShown.Add(program.Track))
                            continue;
                        title = program.Track;
                        noOfItems = SQLClient.getInstance().GetProgramListByTrack(program.Track, GlobleEventId, program.StartDate).ToString();
                    }

                    var item = new ProgramItem(ProgramItem.ITEM, count.ToString(), program.programItemId.ToString(), program.eventId.ToString(), title,
                        program.Description, time, program.StartDate.ToString(), program.EndDate.ToString(), program.Modified, program.MainMediaUrl,
                        program.Address, program.City, program.Latitude.ToString(), program.Longitude.ToString(), program.Location, noOfItems,
                        program.MyProgram.ToString(), program.HideEndTimeDuration);
                    item.sectionPosition = sectionPosition;
                    item.listPosition = listPosition++;
                    Add(item);
                    // A program's number is its page among the programs outside a track (ProgramDetailsSlideActivity).
                    if (string.IsNullOrEmpty(noOfItems))
                        count++;
                }
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("All programs Error : " + ex?.Message);
            }
        }

        // True when the row before the one at this position is not its day's header.
        public bool isItemNotFirstInTrack(int position)
        {
            return position > 0 && position < Count && GetItem(position - 1).type != ProgramItem.SECTION;
        }

        public override int ViewTypeCount => 2;

        public override long GetItemId(int position) => position;

        public override int GetItemViewType(int position) => GetItem(position).type;

        public bool isItemViewTypePinned(int viewType) => viewType == ProgramItem.SECTION;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = GetItem(position);
            var holder = convertView?.Tag as ProgramTabAllItemHolder;
            var view = convertView;
            if (holder == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.ProgramTabMyProgramItemRow, null);
                holder = new ProgramTabAllItemHolder
                {
                    HeaderMainLL = view.FindViewById<LinearLayout>(Resource.Id.header_main_ll),
                    SubMainLL = view.FindViewById<LinearLayout>(Resource.Id.subitem_main_ll),
                    trackLayout = view.FindViewById<LinearLayout>(Resource.Id.trackLayout),
                    Listimageview = view.FindViewById<ImageView>(Resource.Id.list_imageview),
                    txtFavIcon = view.FindViewById<TextView>(Resource.Id.txtFavIcon),
                    ClickStatus = view.FindViewById<TextView>(Resource.Id.ClickStatus),
                    headertxtvw = view.FindViewById<TextView>(Resource.Id.headertxtvw),
                    tracktext = view.FindViewById<TextView>(Resource.Id.tracktext),
                    ListHeaderTxt = view.FindViewById<TextView>(Resource.Id.list_HeadertTxt),
                    listdate = view.FindViewById<TextView>(Resource.Id.list_datetxt),
                    durationtxt = view.FindViewById<TextView>(Resource.Id.durationtxt)
                };
                view.Tag = holder;
                var rowHolder = holder;
                holder.txtFavIcon.Click += (sender, e) => ToggleMyProgram(rowHolder.Item, rowHolder.txtFavIcon);
            }

            holder.Item = item;
            if (item.type == ProgramItem.SECTION)
            {
                holder.HeaderMainLL.Visibility = ViewStates.Visible;
                holder.SubMainLL.Visibility = ViewStates.Gone;
                holder.headertxtvw.Text = item.text;
                holder.headertxtvw.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);
                return view;
            }

            holder.HeaderMainLL.Visibility = ViewStates.Gone;
            holder.SubMainLL.Visibility = ViewStates.Visible;
            holder.ListHeaderTxt.Text = item.title;
            holder.ListHeaderTxt.SetTypeface(FontFactory.GetFontRegular(_context), TypefaceStyle.Normal);
            holder.listdate.Text = item.StartDate;
            holder.listdate.SetTypeface(FontFactory.GetFontMedium(_context), TypefaceStyle.Normal);

            bool isTrack = !string.IsNullOrEmpty(item.NoOfItems);
            holder.trackLayout.Visibility = isTrack ? ViewStates.Visible : ViewStates.Gone;
            holder.tracktext.Text = item.NoOfItems + " Items";

            string duration = isTrack || item.HideEndTimeDuration ? string.Empty
                : ProgramDurationHelper.DurationHelper(Convert.ToDateTime(item.FullDateStartDate), Convert.ToDateTime(item.EndDate));
            holder.durationtxt.Visibility = string.IsNullOrEmpty(duration) ? ViewStates.Gone : ViewStates.Visible;
            holder.durationtxt.Text = string.IsNullOrEmpty(duration) ? string.Empty : ProgramDurationLocalization.GetLocalization(_context, duration);

            holder.txtFavIcon.Visibility = Utils.EnableMyProgram && !isTrack ? ViewStates.Visible : ViewStates.Gone;
            holder.txtFavIcon.SetTypeface(FontFactory.GetFontAwesome(_context), TypefaceStyle.Normal);
            holder.txtFavIcon.Text = "\uF005";
            holder.txtFavIcon.ContentDescription = _context.Resources.GetString(Resource.String.Fav_Icon);
            holder.txtFavIcon.SetTextColor(Util.GetColorEx(_context, item.myProgramStatus == "1" ? Resource.Color.eventappfavouriteiconcolor : Resource.Color.FavIconColor));
            holder.ClickStatus.Text = item.myProgramStatus;

            if (!string.IsNullOrEmpty(item.MainMediaUrl))
                MyApp.picassoWithCache.Load(item.MainMediaUrl).Placeholder(Resource.Drawable.circlebackgroundred).Into(holder.Listimageview);
            else
            {
                MyApp.picassoWithCache.CancelRequest(holder.Listimageview);
                holder.Listimageview.SetImageDrawable(null);
            }

            return view;
        }

        // The star of a program adds it to my program (with its reminder) or takes it out.
        private void ToggleMyProgram(ProgramItem item, TextView favIcon)
        {
            int programItemId = Convert.ToInt32(item.programItemId);
            bool add = item.myProgramStatus != "1";
            SQLClient.getInstance().IsMyProgram(programItemId, add ? 1 : 0, Convert.ToInt32(item.eventId));
            item.myProgramStatus = add ? "1" : "0";
            favIcon.SetTextColor(Util.GetColorEx(_context, add ? Resource.Color.eventappfavouriteiconcolor : Resource.Color.FavIconColor));

            if (add)
            {
                var myProgramItemList = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
                var program = myProgramItemList.FirstOrDefault(x => x.programItemId == programItemId);
                if (program != null)
                    RemindersHelperClass.AddReminder(_context, myProgramItemList.IndexOf(program), program.StartDate, item.title, programItemId, "MyProgramReminder");
                AnalyticsClient.Instance.TrackAddToMyProgram(programItemId, AuthToken);
                Util.AnnounceTheEvent(_context, _context.Resources.GetString(Resource.String.myprogramadd));
            }
            else
            {
                RemindersHelperClass.CancelReminder(_context, programItemId);
                AnalyticsClient.Instance.TrackRemoveFromMyProgram(programItemId, AuthToken);
                Util.AnnounceTheEvent(_context, _context.Resources.GetString(Resource.String.myprogramremove));
            }
            RefreshProgramCount?.Invoke("cnt");

            var connectivityManager = (ConnectivityManager)_context.GetSystemService(Android.Content.Context.ConnectivityService);
            var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
            {
                var stateManager = new StateManager(new StateManagerParams(new UserStateLocalDB(), APIClient.UserStateBaseUrl, "YOUR_DEVICE_KEY"));
                stateManager.PostStateEntityToServer(AuthToken, GlobleEventId);
            }
        }
    }

    // A row of the All tab: its views and the item it shows now.
    public class ProgramTabAllItemHolder : ProgramTabMyProgramItemHolder
    {
        public ProgramItem Item { get; set; }
    }
}
