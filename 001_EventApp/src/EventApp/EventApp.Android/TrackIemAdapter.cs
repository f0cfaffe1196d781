/*
 * Defines the row model, the view holder and the list adapter that display one track's sessions
 * and let the user add or remove each session from a personal program. The adapter inflates a row,
 * sizes it from the system font scale and device type, and styles the icon badge from the top-bar
 * colors. It then binds time, duration, title and image. Tapping the star toggles the session's
 * state in the local database, adds or cancels its reminder, raises RefreshProgramCount, and posts
 * user state to the server when a network is connected, using the auth token read once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using static Android.Net.ConnectivityManager;

namespace EventApp
{
  /// <summary>
  /// Flat row model; TrackItemActivity fills it from Programs and numbers Id from 1.
  /// </summary>
  public class TrackItems
  {
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public int eventId { get; set; }
    public int programItemId { get; set; }
    public int Id { get; set; }
    public string Description { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string Modified { get; set; }
    public string MainMediaUrl { get; set; }
    public string HasLinks { get; set; }
    public string HasMedia { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string Location { get; set; }
    /// <summary>
    /// 1 when the session is in the personal program and 0 otherwise; the click handler flips it
    /// together with the database.
    /// </summary>
    public int myProgramStatus { get; set; }
    public bool HideEndTimeDuration { get; set; }

  }
	/// <summary>
	/// The Java.Lang.Object base lets an instance be stored in a View's Tag.
	/// </summary>
	public class TrackItemAdapterHolder : Java.Lang.Object
	{
		public View view { get; set; }
		public TextView Title { get; set; }
		public TextView lblTime { get; set; }
		public TextView txtDetailArrow { get; set; }
		public TextView txtFavIcon { get; set; }
		public TextView ClickStatus { get; set; }
		public ImageView programImage { get; set; }
		public LinearLayout TimeLayout { get; set; }
		public LinearLayout LinMainItemLayout { get; set; }
		public TextView durationtxt { get; set; }
		public TextView lblProgramIcon { get; set; }
	}

	public class TrackItemAdapter : BaseAdapter<TrackItems>
	{
		List<TrackItems> items;
    Activity context;
    List<Programs> myProgramItemList;
    int GlobleEventId;

    string AuthToken;
    string EventId;

		/// <summary>
		/// Static, so every adapter shares the same subscribers; it is raised with the string cnt
		/// after each favorite toggle.
		/// </summary>
		public static event Action<string> RefreshProgramCount;

		/// <summary>
		/// EventId must be numeric text: Convert.ToInt32 throws on other text and yields 0 for
		/// null. The auth token is read synchronously from secure storage for the current app.
		/// </summary>
		public TrackItemAdapter(Activity context, List<TrackItems> items,string EventId)
		{
			this.context = context;
			this.items = items;
      this.EventId = EventId;
      this.GlobleEventId = Convert.ToInt32(EventId);
      this.AuthToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AndroidSecureStorage.GetInstance().GetCurrentAppId().Result, "AuthToken")).Result;
    }
		/// <summary>
		/// Uses the row's position as its id.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
		public override TrackItems this[int index]
		{
			get { return items[index]; }
		}
		public override int Count
		{
			get { return items.Count; }
		}
		/// <summary>
		/// A holder is looked up in the reused view's Tag. When none is found, a new row is
		/// inflated, and all of the setup and binding that follows is done on that new row.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			TrackItemAdapterHolder holder = null;

			var view = convertView;

			var item = items[position];

			if (view != null)
				holder = view.Tag as TrackItemAdapterHolder;

			if (holder == null)
			{
				holder = new TrackItemAdapterHolder();
				view = context.LayoutInflater.Inflate(EventApp.Resource.Layout.row_trackitem, null);

				holder.TimeLayout = view.FindViewById<LinearLayout>(Resource.Id.linTime);
				holder.Title = view.FindViewById<TextView>(Resource.Id.txtTitle);
				holder.lblTime = view.FindViewById<TextView>(Resource.Id.lblTime);
				holder.programImage = view.FindViewById<ImageView>(Resource.Id.sessionCellImage);
				holder.txtDetailArrow = view.FindViewById<TextView>(Resource.Id.programCellImageChevron);
				holder.ClickStatus = view.FindViewById<TextView>(Resource.Id.hudSwitch);
				holder.LinMainItemLayout = view.FindViewById<LinearLayout>(Resource.Id.linProgItemMain);

				holder.lblProgramIcon = view.FindViewById<TextView>(Resource.Id.lblProgIcon);
        holder.lblProgramIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.white));
        holder.lblProgramIcon.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
				holder.lblProgramIcon.Text = "\uf017";
				holder.lblProgramIcon.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
				holder.lblProgramIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

				// Round badge behind the icon, filled and stroked with the bar background. When
				// the background is not dark it uses the bar foreground instead, and the icon text
				// takes the background color, so the two stay inverted.
				GradientDrawable textViewBackgroundColorShape = new GradientDrawable();
				textViewBackgroundColorShape.SetShape(ShapeType.Oval);
				textViewBackgroundColorShape.SetCornerRadius(100f);
				textViewBackgroundColorShape.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
				textViewBackgroundColorShape.SetStroke(1, Color.ParseColor(Utils.topNavBackgroundColor));

				if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
				{
					textViewBackgroundColorShape.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));
					textViewBackgroundColorShape.SetStroke(1, Color.ParseColor(Utils.topNavForegroundColor));
					holder.lblProgramIcon.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));
				}

				holder.lblProgramIcon.SetBackgroundDrawable(textViewBackgroundColorShape);

				float configurationScale = context.Resources.Configuration.FontScale;
				DisplayMetrics metrics = context.Resources.DisplayMetrics;

				// Above Util.FontScaleFactor the row grows with the scale; e.g. on a phone a scale
				// of 1.2 maps to 85 dp through CalculateProgramHeight, converted to pixels.
				// Tablets override that result with 100, 88 or 75 dp.
				if (configurationScale > Util.FontScaleFactor)
				{
					var programHeight = CalculateProgramHeight(configurationScale);
					int yourDesireViewHeightInPixels = (int)Util.DipToPixels(context, programHeight);

					if (Util.IsTablet(context, metrics))
					{
						if (configurationScale > Util.TabThresholdScaleFactor)
						{
							yourDesireViewHeightInPixels = (int)Util.DipToPixels(context, 100);
						}
						else if (configurationScale > 1.19f)
						{
							yourDesireViewHeightInPixels = (int)Util.DipToPixels(context, 88);
						}
						else
						{
							yourDesireViewHeightInPixels = (int)Util.DipToPixels(context, 75);
						}
					}

					holder.LinMainItemLayout.LayoutParameters.Height = yourDesireViewHeightInPixels;
				}
				else
				{
					// At normal scale rows are 70 dp on phones and 85 dp on tablets.
					var mainLayoutHeight = (int)Util.DipToPixels(context, 70);

					if (Util.IsTablet(context, metrics))
					{
						mainLayoutHeight = (int)Util.DipToPixels(context, 85);
					}

					holder.LinMainItemLayout.LayoutParameters.Height = mainLayoutHeight;
				}

				holder.txtDetailArrow.Text = "\uf105";
        holder.txtDetailArrow.SetTextColor(Util.GetColorEx(context, Resource.Color.textGray));

				holder.txtDetailArrow.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);

				holder.Title.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
				holder.lblTime.SetTypeface(FontFactory.GetFontMedium(context), TypefaceStyle.Normal);

				holder.txtFavIcon = view.FindViewById<TextView>(Resource.Id.txtFavoriteIcon);
				holder.txtFavIcon.ContentDescription = context.Resources.GetString(Resource.String.favorite);
				holder.txtFavIcon.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
				holder.txtFavIcon.Text = "\uf005";
				holder.txtFavIcon.Tag =  item.Id;

				// The text shows the stored status, while the Tag set below is the 0 or 1 state
				// that the click handler toggles.
				holder.ClickStatus.Text = item.myProgramStatus.ToString();

				holder.durationtxt = view.FindViewById<TextView>(Resource.Id.linTimeDuration);
				holder.durationtxt.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);

				// In 12-hour mode the time label uses the time_textsize dimension, since its text
				// also carries the AM/PM marker.
				if (!Android.Text.Format.DateFormat.Is24HourFormat(context))
				{
					holder.lblTime.SetTextSize(ComplexUnitType.Px, context.Resources.GetDimension(Resource.Dimension.time_textsize));
				}

				// With the personal-program feature off, the star is hidden, so its click handler
				// cannot run and ClickStatus.Tag stays unset.
				if (Utils.EnableMyProgram)
				{
					holder.txtFavIcon.Visibility = ViewStates.Visible;

					if (item.myProgramStatus == 1)
					{
						holder.txtFavIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.lightGreen));
						holder.ClickStatus.Tag = 1;
					}
					else
					{
						holder.txtFavIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.offWhite));
						holder.ClickStatus.Tag = 0;
					}
				}
				else
				{
					holder.txtFavIcon.Visibility = ViewStates.Gone;
				}

				// Toggles on the ClickStatus tag rather than on item.myProgramStatus; both are
				// updated so the row and the model agree.
				holder.txtFavIcon.Click += (sender, e) =>
				{
					var programExist = ((TextView)sender).Tag.ToString();

					if (holder.ClickStatus.Tag.ToString() == "0")
					{
						holder.ClickStatus.Tag = 1;

						SQLClient.getInstance().IsMyProgram(item.programItemId, 1, item.eventId);
						holder.txtFavIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.lightGreen));

            // The list is reloaded after the database update so that the newly added session is in
            // it; the reminder uses its index in that list and its stored StartDate.
            myProgramItemList = SQLClient.getInstance().GetMyProgramList(GlobleEventId);
            RemindersHelperClass.AddReminder(context,
                myProgramItemList.FindIndex(x => x.programItemId == item.programItemId),

                myProgramItemList.FirstOrDefault(x => x.programItemId == item.programItemId).StartDate,
                            item.Title, item.programItemId, "MyProgramReminder");
            item.myProgramStatus = 1;

            Util.AnnounceTheEvent(context, context.Resources.GetString(Resource.String.added_to_my_program));
          }
          else
					{
						holder.ClickStatus.Tag = 0;

						SQLClient.getInstance().IsMyProgram(item.programItemId, 0, item.eventId);
            holder.txtFavIcon.SetTextColor(Util.GetColorEx(context, Resource.Color.offWhite));

            // Removal cancels the reminder by program id alone.
            RemindersHelperClass.CancelReminder(context, item.programItemId);
            item.myProgramStatus = 0;


            Util.AnnounceTheEvent(context, context.Resources.GetString(Resource.String.removed_from_my_program));
          }

          // Raised after either branch, so listeners can refresh their count.
          if (RefreshProgramCount != null)
          {
            RefreshProgramCount("cnt");
          }

          // Posting is skipped when no active network is connected; the local database change
          // stands either way.
          if (((ConnectivityManager)context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo is NetworkInfo networkInfo && networkInfo.IsConnected)
          {
            var userState = new StateManager(new StateManagerParams(new Core.HelperClasses.UserStateAPI.UserStateLocalDB(),
             APIClient.UserStateBaseUrl, "YOUR_USER_STATE_KEY"));

            var MyProgramStatus = userState.PostStateEntityToServer(AuthToken, GlobleEventId);

          }
        };
        // 24-hour devices show e.g. 14:05; others show 02:05 with the culture's AM/PM designator.
        holder.lblTime.Text = Android.Text.Format.DateFormat.Is24HourFormat(context) ? item.StartDate.ToString("HH:mm") : item.StartDate.ToString("hh:mm tt");

        if (item.HideEndTimeDuration)
        {
          holder.durationtxt.Visibility = ViewStates.Gone;
        }
        else
        {
          holder.durationtxt.Visibility = ViewStates.Visible;
        }


        System.DateTime startDate = item.StartDate;
        System.DateTime endDate = item.EndDate;

        // Duration text is built from the start and end times and then localized. It is filled
        // even when HideEndTimeDuration has hidden the view.
        string strDisplayTime = ProgramDurationHelper.DurationHelper(startDate, endDate);

        holder.durationtxt.Text = ProgramDurationLocalization.GetLocalization(context, strDisplayTime);

        holder.Title.Text = item.Title;
				if (String.IsNullOrEmpty(item.MainMediaUrl))
				{
					holder.lblProgramIcon.Visibility = ViewStates.Visible;
				}
				else
				{
					// Invisible rather than Gone keeps the icon's space in the layout. The image
					// loads through Picasso, with a placeholder shown until it arrives.
					holder.lblProgramIcon.Visibility = ViewStates.Invisible;

					MyApp.picassoWithCache.Load(item.MainMediaUrl)
					.Placeholder(Resource.Drawable.EmptyMediaRec)
					.Into(holder.programImage);
				}
			}

			return view;
		}

		/// <summary>
		/// Maps font scale to row height in dp: above 1.24 gives 93, above 1.19 gives 85, above
		/// 1.14 gives 77, and anything else gives 70; e.g. 1.2 falls in the second band.
		/// </summary>
		int CalculateProgramHeight(float scale)
		{
			if (scale > 1.24f)
			{
				return 93;
			}
			else if (scale > 1.19f)
			{
				return 85;
			}
			else if (scale > 1.14f)
			{
				return 77;
			}
			else
			{
				return 70;
			}
		}
	}
}
