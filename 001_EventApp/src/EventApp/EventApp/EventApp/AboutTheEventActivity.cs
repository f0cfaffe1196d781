/*
 * Shows one event's details screen with an optional map, and supplies a list adapter for dialog
 * items. OnCreate reads coordinates, an address and a title from the launching intent and loads
 * the event record from SQLClient. It then colours the views from the Utils theme values and fills
 * in the name, description, dates, address and city, hiding the parts that are empty. The map
 * fragment is found or created, and GetMapAsync later calls OnMapReady, which places a marker at
 * the intent's coordinates; the _map field stops OnResume from asking again. DialogAdapter keeps
 * only top-level items and sets each row's height, title weight and type glyph from the item and
 * the system font scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using EventApp.Models;
using FFImageLoading;
using Android.OS;
using Java.Util;
using Square.Picasso;
using Android.Text.Style;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Content.PM;
using Android.Net;
using AndroidX.Core.Content;

namespace EventApp
{
    /// <summary>
    /// The screen is locked to portrait, and the empty Label gives the activity no title text of
    /// its own.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutTheEventActivity : BaseActivity, IOnMapReadyCallback
    {
        TextView lblMainHeaderTitle, txtStartEndDate, txtAddress, txtBackArrow, lblHeader, lblSubheader, lblCalendarIcon, lblLocation, txtLocation;
        ImageView imgBgImage, imgBgBlur, ImgEventIcon;
        RelativeLayout RelativeTopMenu, rltMap;
        LinearLayout lytAddress, linearcalendarIconlayout;
        FrameLayout LytEventIcon;
        MenuEvents EventListItems;
        /// <summary>
        /// Event id parsed from secure storage in OnCreate; it is 0 when the stored value is null
        /// or empty.
        /// </summary>
        int GlobleEventId;
        /// <summary>
        /// Lat and Long come from the intent extras. They decide whether the map area is shown and
        /// together build eventLocation.
        /// </summary>
        double Lat;
        double Long;
        /// <summary>
        /// Assigned only by OnMapReady. While it is null, SetupMapIfNeeded keeps asking the
        /// fragment for the map.
        /// </summary>
        GoogleMap _map;
        /// <summary>
        /// Found by the tag "map" or created in InitMapFragment. It must be assigned before
        /// SetupMapIfNeeded can request the map.
        /// </summary>
        MapFragment _mapFragment;
        /// <summary>
        /// Built in OnCreate before the map is requested, and read by OnMapReady for the marker and
        /// the camera.
        /// </summary>
        LatLng eventLocation;
        /// <summary>
        /// Address passed in by the intent and used as the marker title. It is separate from
        /// EventListItems.Address, which fills txtAddress.
        /// </summary>
        string Address = string.Empty;
        FrameLayout map;
        string Title_ = string.Empty;
        /// <summary>
        /// Declared async void so the secure-storage read can be awaited. If that read does not
        /// finish at once, control returns to the lifecycle at the await, so OnResume can run
        /// before the views and the map fragment below exist. Any failure inside the try ends in a
        /// short Toast with the exception message instead of a crash, for example missing extras or
        /// a non-numeric stored id.
        /// </summary>
        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
             // SetContentView has to come before every FindViewById below, or those lookups return
             // null.
             SetContentView(Resource.Layout.About_the_event_updated);

            // The sliding menu opens from the left and can be dragged open from anywhere on the
            // content, not only from the edge.
            SlidingMenu.Mode = SlidingMenuSharp.MenuMode.Left;
            SlidingMenu.TouchModeAbove = SlidingMenuSharp.TouchMode.Fullscreen;

            try
            {

                //Getting extra value from previous activity
                Bundle extras = Intent.Extras;
                // If the activity was started without extras, extras is null, and this line throws
                // into the catch. Bundle.GetDouble returns 0 for a missing key, and a 0 coordinate
                // later hides the map.
                Long = extras.GetDouble("Long");
                Lat = extras.GetDouble("Lat");
                Address = extras.GetString("Address");
                Title_ = extras.GetString("Title");

              // The storage key is built from the current app id together with "GlobalEventId".
              string gevtid = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(LauncherPreferences.getInstance().GetCurrentAppId(), "GlobalEventId"));
                                             
                if (gevtid != null && !string.IsNullOrEmpty(gevtid))
                {
                    // Convert.ToInt32 throws FormatException for non-numeric text, and the catch
                    // below turns that into a Toast.
                    GlobleEventId = Convert.ToInt32(gevtid);
                }
                else {
                    GlobleEventId = 0;
                }

                // This one MenuEvents record supplies the name, description, logo URL, dates,
                // address and city used below.
                EventListItems = SQLClient.getInstance().GetAllMenuEvents();

                imgBgImage = FindViewById<ImageView>(Resource.Id.imgBgImage);
                imgBgBlur = FindViewById<ImageView>(Resource.Id.imgBgBlur);
                txtBackArrow = FindViewById<TextView>(Resource.Id.txtBack);
                lblMainHeaderTitle = FindViewById<TextView>(Resource.Id.lblHeader);
                lblHeader = FindViewById<TextView>(Resource.Id.lblTitle);
                lblSubheader = FindViewById<TextView>(Resource.Id.lblDescText);
                txtStartEndDate = FindViewById<TextView>(Resource.Id.txtStartEndDate);
                txtAddress = FindViewById<TextView>(Resource.Id.txtAddress);
                ImgEventIcon = FindViewById<ImageView>(Resource.Id.imgEventIcon);
                LytEventIcon = FindViewById<FrameLayout>(Resource.Id.lytEventIcon);
                lytAddress = FindViewById<LinearLayout>(Resource.Id.lytAddress);
                RelativeTopMenu = FindViewById<RelativeLayout>(Resource.Id.relativeTopMenu);
                linearcalendarIconlayout = FindViewById<LinearLayout>(Resource.Id.relativeIconLayout);
                lblLocation = FindViewById<TextView>(Resource.Id.lblLocation);
                rltMap = FindViewById<RelativeLayout>(Resource.Id.rltMap);
                map = FindViewById<FrameLayout>(Resource.Id.map);
                txtLocation = FindViewById<TextView>(Resource.Id.txtLocation);

                // The back-arrow view shows a code point from the FontAwesome typeface, so that
                // typeface must be set for the glyph to render. Its colour matches the top bar's
                // foreground.
                txtBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtBackArrow.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                
                txtBackArrow.Text = "\uf0c9";

                lblCalendarIcon = FindViewById<TextView>(Resource.Id.lblCalendarIcon);
                // Same approach as the back arrow: a FontAwesome code point that needs the
                // FontAwesome typeface set on the next line.
                lblCalendarIcon.Text = "\uf073";
                lblCalendarIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
               
                lblMainHeaderTitle.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                lblMainHeaderTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                
                lblHeader.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                lblHeader.Text = EventListItems.Name;

                lblSubheader.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                lblSubheader.Text = EventListItems.Description;

                txtStartEndDate.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                txtStartEndDate.SetTextColor(Util.GetColorEx(this, Resource.Color.lightgreycolor));

                txtAddress.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtAddress.SetTextColor(Util.GetColorEx(this, Resource.Color.lightgreycolor));

                txtLocation.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                lblLocation.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);

                // The location heading is the string resource converted to upper case.
                lblLocation.Text = Resources.GetString(Resource.String.lbl_location).ToUpper();

                // Setting Color
                RelativeTopMenu.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));


                // Badge drawn behind the calendar glyph. The 100 px corner radius rounds the
                // rectangle's ends, and by default both the fill and the 3 px stroke use the top
                // bar's foreground colour.
                GradientDrawable linearcalendarIconlayoutborder = new GradientDrawable();
                linearcalendarIconlayoutborder.SetShape(ShapeType.Rectangle);
                linearcalendarIconlayoutborder.SetCornerRadius(100);
                linearcalendarIconlayoutborder.SetColor((int)Color.ParseColor(Utils.topNavForegroundColor));

                linearcalendarIconlayoutborder.SetStroke(3, Color.ParseColor(Utils.topNavForegroundColor));
                // The drawable is attached before the light-colour check below. Changing its
                // colours afterwards still changes what is drawn, because the same object is
                // updated in place.
                linearcalendarIconlayout.SetBackground(linearcalendarIconlayoutborder);

                //if is the dart colorused for the top menu
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    // On a light top bar, the badge's fill and stroke both switch to the top bar's
                    // background colour.
                    linearcalendarIconlayoutborder.SetStroke(3, Color.ParseColor(Utils.topNavBackgroundColor));
                    linearcalendarIconlayoutborder.SetColor((int)Color.ParseColor(Utils.topNavBackgroundColor));
                }

                // With no background image, the header uses the solid start colours and the blur
                // overlay is removed. With an image, the image loads through the shared Picasso
                // instance and the header texts turn white.
                if (String.IsNullOrEmpty(Utils.startBackgroundImageUri))
                {
                    imgBgImage.SetBackgroundColor(Color.ParseColor(Utils.startBackgroundColor));
                    imgBgBlur.Visibility = ViewStates.Gone;
                    lblCalendarIcon.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    lblLocation.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtLocation.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    lblHeader.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                    txtStartEndDate.SetTextColor(Color.ParseColor(Utils.startForegroundColor));
                }
                else
                {
                    // The default list image is shown while the background image loads.
                    MyApp.picassoWithCache.Load(Utils.startBackgroundImageUri).Placeholder(Resource.Drawable.default_list_image).Into(imgBgImage);
                    imgBgBlur.SetImageResource(Resource.Drawable.back_blur);

                    lblHeader.SetTextColor(Util.GetColorEx(this, Resource.Color.WhiteColor));
                    txtStartEndDate.SetTextColor(Util.GetColorEx(this, Resource.Color.WhiteColor));
                    lblCalendarIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.WhiteColor));
                    lblLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.WhiteColor));
                    txtLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.WhiteColor));

                }


                // These lines run after both branches above. So lblLocation and txtLocation always
                // end up black and dark grey, whichever branch set their colours first.
                lblLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.black));
                lblSubheader.SetTextColor(Util.GetColorEx(this, Resource.Color.Darkgray));
                txtAddress.SetTextColor(Util.GetColorEx(this, Resource.Color.Darkgray));
                txtLocation.SetTextColor(Util.GetColorEx(this, Resource.Color.Darkgray));


                // This overrides the calendar glyph colour set in the branches above. It uses the
                // top bar's background colour, or its foreground colour when that background is
                // light. That is always the opposite of the badge fill chosen earlier, so the
                // glyph contrasts with its badge.
                lblCalendarIcon.SetTextColor(Color.ParseColor(Utils.topNavBackgroundColor));

                //if is the dart colorused for the top menu
                if (!Util.IsColorDark(Color.ParseColor(Utils.topNavBackgroundColor)))
                {
                    lblCalendarIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                }

                // The map is shown only when neither coordinate's string form is exactly "0". For
                // example, Lat 12.5 with Long 0 hides it, because Long prints as "0".
                if ((Lat.ToString() != "0") && (Long.ToString() != "0"))
                {
                    rltMap.Visibility = Android.Views.ViewStates.Visible;
                    map.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    rltMap.Visibility = Android.Views.ViewStates.Gone;
                    map.Visibility = Android.Views.ViewStates.Gone;
                }


                //Adding Image of Event : - Updated Code.
                if (!string.IsNullOrEmpty(EventListItems.ListLogoUrl))
                {
                    if (EventListItems.ListLogoUrl.Contains("https://"))
                    {
                        linearcalendarIconlayout.Visibility = ViewStates.Gone;
                        ImgEventIcon.Visibility = ViewStates.Visible;

                        lblHeader.Gravity = GravityFlags.Left;
                        lblSubheader.Gravity = GravityFlags.Left | GravityFlags.Center;

                        if (!string.IsNullOrEmpty(EventListItems.ListLogoUrl))
                        {
                            // The logo loads into ImgEventIcon through the shared Picasso cache,
                            // with the default list image as placeholder.
                            MyApp.picassoWithCache.Load(EventListItems.ListLogoUrl).Placeholder(Resource.Drawable.default_list_image).Into(ImgEventIcon);
                        }
                        else
                        {
                            ImgEventIcon.SetImageResource(Resource.Drawable.default_list_image);
                        }



                    }
                    else
                    {
                        linearcalendarIconlayout.Visibility = ViewStates.Visible;
                        ImgEventIcon.Visibility = ViewStates.Gone;

                        lblHeader.Gravity = GravityFlags.Left;
                        lblSubheader.Gravity = GravityFlags.Left | GravityFlags.Center;

                    }
                }
                else
                {
                    linearcalendarIconlayout.Visibility = ViewStates.Visible;
                    ImgEventIcon.Visibility = ViewStates.Gone;

                    lblHeader.Gravity = GravityFlags.Left;
                    lblSubheader.Gravity = GravityFlags.Left | GravityFlags.Center;

                   
                }

                // Setting Start Date AND End Date
                Configuration config = Resources.Configuration;

                string language = Locale.Default.ToString();

                String strStartDate = String.Empty, strEndDate = String.Empty;
                // Gone rather than Invisible, so an empty description takes no space in the
                // layout.
                if (string.IsNullOrEmpty(EventListItems.Description))
                {
                    lblSubheader.Visibility = ViewStates.Gone;
                }
                else {
                    lblSubheader.Visibility = ViewStates.Visible;
                }


                // A date whose string form is empty, or one equal to DateTime.MinValue, counts as
                // unset and gives an empty string.
                if (string.IsNullOrEmpty(EventListItems.StartDate.ToString()))
                {
                    strStartDate = String.Empty;

                }
                else if (EventListItems.StartDate.Equals(DateTime.MinValue))
                {
                    strStartDate = String.Empty;
                }
                else
                {
                   

                    // A locale string equal to "en-US" selects the "yyyy-MMM-dd" pattern, year
                    // first with hyphens. Every other value gets "MMM dd, yyyy". Both patterns use
                    // the current culture's abbreviated month name.
                    strStartDate = (language == "en-US") ? EventListItems.StartDate.ToString("yyyy-MMM-dd") : EventListItems.StartDate.ToString("MMM dd, yyyy");
                }

                if (string.IsNullOrEmpty(EventListItems.EndDate.ToString()))
                {
                    strEndDate = String.Empty;
                }
                else if (EventListItems.EndDate.Equals(DateTime.MinValue))
                {
                    strEndDate = String.Empty;
                }
                else
                {


                    // Formatted with the same locale choice as the start date, so both ends of the
                    // range share one pattern.
                    strEndDate = (language == "en-US") ? EventListItems.EndDate.ToString("yyyy-MMM-dd") : EventListItems.EndDate.ToString("MMM dd, yyyy");
                }

                // The range is shown as "start - end" only when both ends exist. Invisible rather
                // than Gone keeps the row's space, so the layout does not shift.
                if (string.IsNullOrEmpty(strStartDate) || string.IsNullOrEmpty(strEndDate))
                {
                    txtStartEndDate.Visibility = ViewStates.Invisible;
                    txtStartEndDate.Text = string.Empty;
                }
                else
                {
                    txtStartEndDate.Visibility = ViewStates.Visible;
                    txtStartEndDate.Text = (strStartDate + " - " + strEndDate);

                }

                // The street address is shown only when present, and Gone removes its space
                // otherwise.
                if (!string.IsNullOrEmpty(EventListItems.Address))
                {
                    txtAddress.Text = EventListItems.Address;
                    txtAddress.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtAddress.Text = string.Empty;
                    txtAddress.Visibility = ViewStates.Gone;
                }

                // The city goes into txtLocation and follows the same show-or-remove rule as the
                // address.
                if (!string.IsNullOrEmpty(EventListItems.City))
                {
                    txtLocation.Text = EventListItems.City;
                    txtLocation.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtLocation.Text = string.Empty;
                    txtLocation.Visibility = ViewStates.Gone;

                    
                }

                // The location heading appears when either the address or the city is present, and
                // is removed when both are empty.
                if (!string.IsNullOrEmpty(EventListItems.Address) || !string.IsNullOrEmpty(EventListItems.City))
                {
                    lblLocation.Visibility = ViewStates.Visible;
                }
                else
                {
                    lblLocation.Visibility = ViewStates.Gone;
                }

                // This must be set before the map is requested, because OnMapReady reads it to
                // place the marker and the camera.
                eventLocation = new LatLng(Lat, Long);


                // InitMapFragment has to run first so that SetupMapIfNeeded has a fragment to ask.
                // The map itself arrives later through OnMapReady, possibly after OnCreate ends.
                InitMapFragment();
                SetupMapIfNeeded();


                txtBackArrow.Click += delegate
                {
                    // Tapping the header arrow calls Toggle, the same action that OnBackPressed
                    // uses.
                    Toggle();

                };
            }
            catch (System.Exception ex)
            {
                // Shows the raw exception message for anything thrown while setting up the screen.
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Requests the map again when the screen returns, but only while OnMapReady has not yet
        /// stored it.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // If this runs while OnCreate is still waiting at its await, _mapFragment is still
            // null. The resulting exception is caught and logged inside SetupMapIfNeeded.
            SetupMapIfNeeded();
        }
        /// <summary>
        /// Looks up the fragment by tag before creating one. A fragment the FragmentManager
        /// restored when the activity was recreated is therefore reused instead of a second map
        /// being added.
        /// </summary>
        private void InitMapFragment()
        {
            try
            {
                _mapFragment = FragmentManager.FindFragmentByTag("map") as MapFragment;

                if (_mapFragment == null)
                {
                    // The map uses the normal map type, with zoom buttons hidden and the compass
                    // enabled.
                    GoogleMapOptions options = new GoogleMapOptions()
                    
                        .InvokeMapType(GoogleMap.MapTypeNormal)
                        .InvokeZoomControlsEnabled(false)
                        .InvokeCompassEnabled(true);

                    FragmentTransaction fragTx = FragmentManager.BeginTransaction();
                    _mapFragment = MapFragment.NewInstance(options);
                    // The fragment goes into the FrameLayout map under the same "map" tag that the
                    // lookup above searches for.
                    fragTx.Add(Resource.Id.map, _mapFragment, "map");
                    // Commit schedules the transaction rather than running it immediately.
                    fragTx.Commit();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Google Map:-" + ex.Message);
            }

        }

        /// <summary>
        /// Calls GetMapAsync only while _map is null, so repeated calls from OnCreate and OnResume
        /// stop once OnMapReady has run. Exceptions are written to the console, not shown to the
        /// user.
        /// </summary>
        private void SetupMapIfNeeded()
        {
            try
            {
                if (_map == null)
                {
                    _mapFragment.GetMapAsync(this);
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Google Map:-" + ex.Message);

            }
        }

        /// <summary>
        /// The back key does not close the activity. It calls Toggle, as the header arrow does.
        /// </summary>
        public override void OnBackPressed()
        {
            Toggle();
        }

        /// <summary>
        /// Callback from GetMapAsync. Storing googleMap in _map stops further requests. It then
        /// adds one marker at eventLocation titled with the intent's Address, and moves the camera
        /// there at zoom level 17. Any exception here is discarded without logging.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                _map = googleMap;
                if (_map != null)
                {

                    var markerOptions = new MarkerOptions();
                    markerOptions.SetPosition(eventLocation);
                    markerOptions.SetTitle(Address);
                    _map.AddMarker(markerOptions);
                    CameraUpdate cameraUpdate = CameraUpdateFactory.NewLatLngZoom(eventLocation, 17);
                    _map.MoveCamera(cameraUpdate);
                }
            }
            catch (Exception)
            {

            }
        }


        
    }


    // Custom adapter for dialog list
    public class DialogActivityItems
    {
        public int Id { get; set; }
        public int eventId { get; set; }
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Created { get; set; }
        public string NotificationType { get; set; }
        public string NotificationGroup { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// When ComeFrom is "Main", a non-empty Group makes the row show its group's unread state
        /// instead of the item's own read flag and type icon.
        /// </summary>
        public string Group { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Code { get; set; }
        public string ImageUrl { get; set; }
        // for survey
        public int EnableClientShowResults { get; set; }
        public int EnableResponseAnonymously { get; set; }
        /// <summary>
        /// The row's branch in DialogAdapter.GetView depends on this value: "Main", "Sub", or
        /// anything else.
        /// </summary>
        public string ComeFrom { get; set; }
        /// <summary>
        /// When the read state is used, true gives the row a regular title and false gives a bold
        /// title.
        /// </summary>
        public bool isRead { get; set; }
        public bool IsRespondOnlyOnce { get; set; }
        /// <summary>
        /// The adapter drops any item where this is nonzero, so only top-level items are listed.
        /// </summary>
        public int ParentQuestionnaireId { get; set; }
        public int IndentityId { get; set; }
    }

    /// <summary>
    /// Adapter for dialog rows. The constructor filters the list once, and GetView sets each row's
    /// height, subtitle, arrow, title weight and icon from the item and the current font scale.
    /// </summary>
    public class DialogAdapter : BaseAdapter<DialogActivityItems>
    {
        readonly List<DialogActivityItems> items;
        readonly Activity context;

        public DialogAdapter(Activity context, List<DialogActivityItems> items)
        {
            this.context = context;
            // Only items with ParentQuestionnaireId 0 are kept. Count, the indexer and every
            // position passed to GetView refer to this filtered list, not the caller's list.
            this.items = items.Where(x=>x.ParentQuestionnaireId == 0).ToList();
        }
        /// <summary>
        /// The row id is simply its position in the filtered list.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override DialogActivityItems this[int index]
        {
            get { return items[index]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        /// <summary>
        /// Builds one row. Only a null convertView is inflated, and recycled views are reused, so
        /// the height, title and subtitle are reset on every call.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            View view = convertView;

            // this is to get the font scale
            float fontScale = this.context.Resources.Configuration.FontScale;
            if (view == null) // otherwise create a new one
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.LoadDialogsListview, null);
            }


            // To manage the height of the dialog

            TextView lblTitle1, txtIcon;
           

            LinearLayout lyt1 = view.FindViewById<LinearLayout>(Resource.Id.layAllItemLayout);

            lblTitle1 = view.FindViewById<TextView>(Resource.Id.tvTitle);
            lblTitle1.Text = item.Title;

            DisplayMetrics metrics = this.context.Resources.DisplayMetrics;
            // Above Util.FontScaleFactor, phones get 75 or 85 dp from CalculateInformationHeight.
            // Tablets get 90 dp above Util.TabThresholdScaleFactor, 85 dp above 1.19 and 70 dp
            // otherwise. Below that factor, every device gets 70 dp.
            if (fontScale > Util.FontScaleFactor)
            {
                // For example, a phone at font scale 1.3 that passes the check above gets 85 dp
                // here, converted to pixels on the next line.
                int informationHeight = CalculateInformationHeight(fontScale);
                int height = (int)Util.DipToPixels(context, informationHeight);

                //Different height fo dialogs for tablet

                if (Util.IsTablet(this.context, metrics))
                {
                    if (fontScale > Util.TabThresholdScaleFactor)
                    {
                        height = (int)Util.DipToPixels(context, 90);
                    }
                    else if (fontScale > 1.19f)
                    {
                        height = (int)Util.DipToPixels(context, 85);
                    }
                    else
                    {
                        height = (int)Util.DipToPixels(context, 70);
                    }
                }

                // The row layout and the title both receive the same pixel height, so the title
                // fills the row.
                lyt1.LayoutParameters.Height = height;
                lblTitle1.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
            }
            else
            {
                int height = (int)Util.DipToPixels(context, 70);
                lyt1.LayoutParameters.Height = height;
                lblTitle1.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
            }

            TextView txtgrp_ren = view.FindViewById<TextView>(Resource.Id.tvSubTitle);
            TextView lblArrow = view.FindViewById<TextView>(Resource.Id.lblForwardArrow);
            // A FontAwesome code point used as the row's forward arrow, drawn in a lighter grey.
            lblArrow.Text = "\uf105";
            lblArrow.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
            lblArrow.SetTextColor(Util.GetColorEx(context, Resource.Color.lightergraycolor));
            txtIcon = view.FindViewById<TextView>(Resource.Id.lblIconText);
            // Subtitle text comes from the item's Group.
            txtgrp_ren.Text = item.Group;

            //to check the condition for comefrom if it is from the main page then we need to verify the condition of thr dialog type and subtype both
            //else in case of coming from sub lists we need to verify the dialog type not the sub type
            if (item.ComeFrom == "Main")
            {
                // The typeface is reset to FontAwesome on every call. A recycled row that had
                // FontAwesomeFive for a ranking or scaling icon therefore starts from FontAwesome
                // again.
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this.context), TypefaceStyle.Normal);
                if (!String.IsNullOrEmpty(item.Group))
                {
                    txtIcon.Text = "\uf07c";
                    // .Result waits on the secure-storage tasks while GetView runs. The stored
                    // event id is parsed with Convert.ToInt32, as in
                    // AboutTheEventActivity.OnCreate.
                    int currentAppId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                    int eventId = Convert.ToInt32(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(currentAppId, "GlobalEventId")).Result);
                    // Counts the unread dialog items for this event whose Group equals the row's
                    // group. Any unread item makes the group title bold, and zero makes it
                    // regular.
                    int unreadNewsCount = SQLClient.getInstance().GetUnreadItemsFromDialogue(eventId).Where(x=>x.Group.Equals(item.Group)).Count();
                    if (unreadNewsCount == 0)
                        lblTitle1.SetTypeface(FontFactory.GetFontRegular(this.context), TypefaceStyle.Normal);
                    else
                        lblTitle1.SetTypeface(FontFactory.GetFontBold(this.context), TypefaceStyle.Normal);
                }
                else {
                    if (item.isRead)
                    {
                        lblTitle1.SetTypeface(FontFactory.GetFontRegular(this.context), TypefaceStyle.Normal);
                    }
                    else {
                        lblTitle1.SetTypeface(FontFactory.GetFontBold(this.context), TypefaceStyle.Normal);
                    }
                    // Each notification type maps to one icon code point, and some pairs of types
                    // share a glyph. Ranking and scaling use code points set together with the
                    // FontAwesomeFive typeface.
                    if (item.NotificationType == "TextAction")
                    {
                        txtIcon.Text = "\uf0e6";
                    }
                    else if (item.NotificationType == "TextMultipleAnswersOption")
                    {
                        txtIcon.Text = "\uf0e6";

                    }
                    else if (item.NotificationType == "ChoiceAction")
                    {
                        txtIcon.Text = "\uf080";

                    }
                    else if (item.NotificationType == "MultipleChoiceAction")
                    {
                        txtIcon.Text = "\uf080";

                    }
                    else if (item.NotificationType == "NoAction")
                    {
                        txtIcon.Text = "\uf05a";
                    }
                    else if (item.NotificationType == "RankingAction")
                    {
                        txtIcon.Text = "\uf160";
                        txtIcon.SetTypeface(FontFactory.GetFontAwesomeFive(this.context), TypefaceStyle.Normal);

                    }
                    else if (item.NotificationType == "ScalingAction")
                    {
                        txtIcon.Text = "\uf1de";
                        txtIcon.SetTypeface(FontFactory.GetFontAwesomeFive(this.context), TypefaceStyle.Normal);

                    }
                    else if (item.NotificationType == "CorrectAnswerChoice")
                    {
                        txtIcon.Text = "\uf00c";
                    }
                    else if (item.NotificationType == "Questionnaire")
                    {
                        txtIcon.Text = "\uf0cb";
                    }
                }

                // Main rows return here. Sub rows, and rows with any other ComeFrom value, reach
                // the final return.
                return view;
            }
            else if (item.ComeFrom == "Sub") {
                // Sub rows ignore Group and always use the item's own read flag and notification
                // type.
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this.context), TypefaceStyle.Normal);
                
                if (item.isRead)
                {
                    lblTitle1.SetTypeface(FontFactory.GetFontRegular(this.context), TypefaceStyle.Normal);
                }
                else {

                    lblTitle1.SetTypeface(FontFactory.GetFontBold(this.context), TypefaceStyle.Normal);
                }
                if (item.NotificationType == "TextAction")
                {
                    
                    txtIcon.Text = "\uf0e6";
                }
                else if (item.NotificationType == "TextMultipleAnswersOption")
                {
                    txtIcon.Text = "\uf0e6";

                }
                else if (item.NotificationType == "ChoiceAction")
                {
                    txtIcon.Text = "\uf080";

                }
                else if (item.NotificationType == "MultipleChoiceAction")
                {
                    txtIcon.Text = "\uf080";

                }
                else if (item.NotificationType == "NoAction")
                {
                    txtIcon.Text = "\uf05a";
                }
                else if (item.NotificationType == "RankingAction")
                {
                    txtIcon.Text = "\uf160";
                    txtIcon.SetTypeface(FontFactory.GetFontAwesomeFive(this.context), TypefaceStyle.Normal);

                }
                else if (item.NotificationType == "ScalingAction")
                {
                    txtIcon.Text = "\uf1de";
                    txtIcon.SetTypeface(FontFactory.GetFontAwesomeFive(this.context), TypefaceStyle.Normal);

                }
                else if (item.NotificationType == "CorrectAnswerChoice")
                {
                    txtIcon.Text = "\uf00c";
                }
                else if (item.NotificationType == "Questionnaire")
                {
                    txtIcon.Text = "\uf0cb";
                }
            }


            // For a ComeFrom value that is neither "Main" nor "Sub", only the height, title,
            // subtitle and arrow are set. The title typeface and the icon keep whatever the
            // inflated or recycled view already had.
            return view;
        }

        //Calculate height for dialogs while scaling of font size reached
        private int CalculateInformationHeight(double scale)
        {
            //Android font scale values (1.15, 1.30, 1.5, 2) thats why following calculation we need to apply
            if (scale > 1.19f)
            {
                // Scales above 1.19, such as 1.3, 1.5 or 2, give 85 dp, and lower ones give 75 dp.
                // For example, a scale of 1.15 gives 75.
                return 85;
            }
            else
            {
                return 75;
            }
        }

    }

}
