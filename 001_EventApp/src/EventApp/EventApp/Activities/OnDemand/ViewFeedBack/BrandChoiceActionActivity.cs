/*
 * Shows one record's options as a single-choice list and lets the user send the chosen option to
 * the server or open its results. OnCreate reads the auth token from secure storage and the record
 * id from the intent, loads the record and its options from the local SQL store, then binds,
 * styles and wires up the views. Each tap on an option clears every row, marks the tapped one,
 * saves it locally and leaves its id as the only entry in selectedRows. The send button posts
 * selectedRows through SendBrandChoiceResponce on a background task and shows the result dialog on
 * the UI thread; HandleService resends when the user picks Retry. AttachBaseContext and
 * SetTabletFontScaling cap the system font scale before the layout is inflated.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Util;
using Android.Content.Res;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using EventApp.Models;
using Com.MS.Square.Android.Expandabletextview;
using EventApp.CustomAndHud;
using Android.Util;
using EventApp.HelperClasses;
using AndroidX.Core.Widget;
using Android.Content;
namespace EventApp
{
	/// <summary>
	/// Locked to portrait; the activity implements the expand listener so that OnExpandStateChanged
	/// receives the description's expand and collapse events.
	/// </summary>
	[Activity(Label = "", Theme = "@style/Theme.MyAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BrandChoiceActionActivity : AppCompatActivity, ExpandableTextView.IOnExpandStateChangeListener
	{
		TextView txtBackIcon, txtHeading;
		TextView ViewResponce, SendResponce;
		TextView txtTitle, txtIcon;
        ExpandableTextView txtDescription;
		NestedListView ListItem;
		LinearLayout RelativeTopNav;

        /// <summary>
        /// Record for BrandId from the local store; it can be null when no row matches, so OnCreate
        /// checks it before binding the title and description.
        /// </summary>
        Brand BrandlistItems;
		/// <summary>
		/// Options from the local store, built into tableItems one-to-one and in the same order,
		/// which ItemClick relies on when it indexes both lists with the same counter.
		/// </summary>
		List<BrandOptions> listItems = new List<BrandOptions>();
		/// <summary>
		/// Adapter rows whose Selected field holds the strings "true" or "false", not bools.
		/// </summary>
		List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        /// <summary>
        /// Option ids to post, kept as strings; ItemClick clears it before adding, so it holds at
        /// most one id. It starts empty even when a stored option is already marked selected, so
        /// sending needs a tap in this session.
        /// </summary>
        List<String> selectedRows = new List<String>();
        DialogOptionListAdapter adapter;
		string TextIcon, AuthToken;
        bool EnableClientShowResults;
		int BrandId;
		TextView mTxtAnonymous;
		ImageButton mImgExpColp;
        /// <summary>
        /// async void: the layout is inflated before the first await, and the rest continues on the
        /// UI thread after the secure-storage reads. Any exception in the try block ends as a
        /// toast.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Must run before SetContentView or Android rejects the window feature.
            RequestWindowFeature(WindowFeatures.NoTitle);

            SetTabletFontScaling();

            SetContentView(Resource.Layout.ActionBrandChoiceLayout);
            Util.StatusBarColor(this);
            try
            {
                // The token is stored under a key formatted with the current app id; it is passed
                // to every API call in this activity.
                var appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));
                // The "NotificationId" extra carries the record id as text. Convert.ToInt32 gives
                // 0 for a missing extra and throws FormatException on non-numeric text, which the
                // outer catch shows as a toast.
                BrandId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                TextIcon = Intent.GetStringExtra("DialogTextIcon");

                listItems = SQLClient.getInstance().GetBrandOptionItem(BrandId);
                BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);


                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = FindViewById<TextView>(Resource.Id.viewresponse);
                SendResponce = FindViewById<TextView>(Resource.Id.sendresponse);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                txtIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                txtDescription = FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.txt_anonymous);
                ListItem = FindViewById<NestedListView>(Resource.Id.ListItem);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                mImgExpColp = FindViewById<ImageButton>(Resource.Id.imgExpColp);

                txtIcon.Text = TextIcon;

                txtTitle.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                var fontScale = Resources.Configuration.FontScale;
                DisplayMetrics metrics = Resources.DisplayMetrics;

                var isTablet = Util.IsTablet(this, metrics);
                // not tablet
                if (!isTablet)
                {
                    // Post defers this until after layout, by which time the title text set
                    // further down in OnCreate is in place.
                    txtTitle.Post(() => {

                        string plainTenttxt = txtTitle.Text.ToString().Trim().Replace("\n", "");

                        //get the number of Characters
                        var CharCount = plainTenttxt.Length;

                        string[] txttitleWords = plainTenttxt.Split(new char[]{' '});
                        // get the number of words
                        var wordCount = txttitleWords.Length;

                        var density = Resources.DisplayMetrics.Density;

                        // Example: a title of 11 characters gets a fixed 33dip size, or 28dip at
                        // density 2 or less. A 40-character title of 8 words takes the autosize
                        // branch; 40 characters in 3 words falls to the last branch, which
                        // autosizes without changing the icon padding.
                        if (CharCount <= 25)
                        {
                            txtTitle.SetTextSize(ComplexUnitType.Dip, 33);
                            txtIcon.SetPadding(0, 25, 0, 0);

                            if (density <= 2)
                            {
                                txtTitle.SetTextSize(ComplexUnitType.Dip, 28);
                                txtIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (wordCount <= 15 && wordCount > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                            txtIcon.SetPadding(0, 17, 0, 0);

                            if (density <= 2)
                            {
                                txtIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, TextViewCompat.AutoSizeTextTypeUniform);
                        }
                    });
                }

                if (isTablet)
                {
                    // Tablets autosize the title between 20 and 35 dip in 3-dip steps instead of
                    // using the character-count rules.
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtTitle, 20, 35, 3, (int)ComplexUnitType.Dip);
                }
                mTxtAnonymous.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));

                LinearLayout.LayoutParams lp;
                if (BrandlistItems != null)
                {
                    txtTitle.Text = BrandlistItems.Title;
                    txtIcon.ContentDescription = BrandlistItems.Title;
                    txtDescription.Text = BrandlistItems.Description;
                    EnableClientShowResults = BrandlistItems.EnableResultToShowInApp;

                    // Replaces the plain assignment just above it, turning CRLF into <br>; ?.
                    // leaves the text null when there is no description.
                    txtDescription.Text = BrandlistItems.Description?.Replace("\r\n", "<br>");
                }
                // Hidden both when the record is null and when its description is empty.
                txtDescription.Visibility = string.IsNullOrEmpty(BrandlistItems?.Description) ? ViewStates.Gone : ViewStates.Visible;
                mTxtAnonymous.Visibility = BrandlistItems?.EnableResponseAnonymously == true ? ViewStates.Visible : ViewStates.Gone;
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);
                ((TextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                txtBackIcon.Text = "\uf104";

                RelativeTopNav.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));


                // Each option becomes one row: IsSelected 0 maps to "false" and any other value to
                // "true", and every row is typed "Single".
                if (listItems.Count > 0)
                {
                    for (var i = 0; i < listItems.Count; i++)
                    {
                        string sumOption = string.Empty;
                        if (listItems[i].IsSelected == 0)
                        {
                            sumOption = "false";
                        }
                        else
                        {
                            sumOption = "true";
                        }

                        tableItems.Add(new DialogOptionBaseClass { Id = listItems[i].subBrandId, OptionTitle = listItems[i].Text, DialogueType = "Single", Selected = sumOption });
                    }
                    adapter = new DialogOptionListAdapter(this, tableItems, true); 
                    ListItem.Adapter = adapter;

                }
                else {
                    Toast.MakeText(this, Resources.GetString(Resource.String.ClientNodataavailable), ToastLength.Short).Show();
                }

                // The loop bound is listItems.Count, which equals tableItems.Count because the
                // rows were built one per option.
                ListItem.ItemClick += (sender, e) =>
                {
                    try
                    {
                        string UnSelectAllMeg = string.Empty;
                        var item = tableItems[e.Position];

                        for (int i = 0; i < listItems.Count; i++)
                        {
                            tableItems[i].Selected = "false";
                        }
                        adapter.NotifyDataSetChanged();

                        // Marking happens after the reset, so exactly one row stays "true" even
                        // when the user taps the row that was already selected.
                        item.Selected = "true";
                        adapter.NotifyDataSetChanged();
                        selectedRows.Clear();
                        selectedRows.Add(item.Id.ToString());
                        // Records the chosen option id against BrandId in the local store, the
                        // same store whose IsSelected values seed the rows on the next open.
                        SQLClient.getInstance().IsSelectedSingleBrandOption(BrandId, item.Id);
                        // UnSelectAllMeg is always empty here, so the announcement is a space
                        // followed by the option title.
                        Util.AnnounceTheEvent(this, UnSelectAllMeg + " " + item.OptionTitle);

                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // This weighted layout is used only when the results button is hidden, so the send
                // button takes the whole row.
                lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                lp.Weight = 1.0f;

                if (EnableClientShowResults)
                {
                    ViewResponce.Visibility = ViewStates.Visible;
                }
                else
                {
                    ViewResponce.Visibility = ViewStates.Gone;

                    SendResponce.LayoutParameters = lp;
                }

                // After layout, limits a description longer than four lines to four with a
                // trailing ellipsis, the same state OnExpandStateChanged sets when collapsed.
                txtDescription.Post(() => {
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 4)
                    {
                        EllipsizeTextView lblView = ((EllipsizeTextView)txtDescription.GetChildAt(0)); // Get a refence to the default TextView
                        lblView.SetMaxLines(4);
                        lblView.Ellipsize = TextUtils.TruncateAt.End;
                    }
                });


                txtDescription.SetOnExpandStateChangeListener(this);

                ViewResponce.Click += (object sender, EventArgs e) => {
                // Checks the active network before calling the API; with none, the user only gets
                // a toast.
                NetworkInfo activeConnection = ((ConnectivityManager)this.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                if (activeConnection != null && activeConnection.IsConnected)
                {

                        ViewBrandChoiceResponce();
                }
                else
                {
                        Toast.MakeText(this, Resources.GetString(Resource.String.NoNetAvail), ToastLength.Short).Show();
                }

                };

                // Sending needs a selection; when none exists the count is 0, which also satisfies
                // the else-if test, so the single-choice prompt shows.
                SendResponce.Click += (object sender, EventArgs e) => {
                    if (selectedRows.Count > 0)
                    {
                        NetworkInfo activeConnection = ((ConnectivityManager)this.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
                        if (activeConnection != null && activeConnection.IsConnected)
                        {
                            SendBrandChoiceResponce();
                        }
                        else 
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.NoNetAvail), ToastLength.Short).Show();
                        }
                    }
                    else if(selectedRows.Count != 1) {
                        Toast.MakeText(this, Resources.GetString(Resource.String.BrandSinglechoice), ToastLength.Short).Show();
                    }
                };

                txtBackIcon.Click += (object sender, EventArgs e) => {
                    OnBackPressed();
                };

                ((TextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;
                // to set auto link

                if (!string.IsNullOrEmpty(BrandlistItems?.Description))
                {
                    // Example: "A\r\nB" becomes "A<br><br>B"; a blank line in "A\n\nB" first
                    // becomes four <br> tags and is then reduced to two.
                    string br = BrandlistItems.Description.Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                    ////remove extra spaces.
                    br = br.Replace("<br><br><br><br>", "<br><br>");

                    Display display = WindowManager.DefaultDisplay;
                    FlowTextHelper fHelper = new FlowTextHelper(this);
                    fHelper.tryFlowTextWithoutImage(br, null, this.txtDescription, display, 20);


                    ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;
                    // The HTML is set from the raw Description, not from the br string built
                    // above.
                    Util.SetTextViewHTML(((EllipsizeTextView)txtDescription.GetChildAt(0)), this, BrandlistItems.Description);
                }
            }
        
            catch (Exception ex) {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
    }

    /// <summary>
    /// Runs before SetContentView. Only on tablets below Nougat with a font scale above 1.5 does it
    /// cap the scale at 1.5 and rebuild ScaledDensity; example: density 2 and scale 1.8 give 1.5 ×
    /// 2 = 3.0.
    /// </summary>
    private void SetTabletFontScaling()
    {
            // Only target versions below Nougat in the case where the user is runnning on a tablet and has set font scaling to larger than 1.5 
        Configuration config = Resources.Configuration;

        var currentFontScaling = Resources.Configuration.FontScale;
        if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.N && Util.IsTablet(this) && currentFontScaling > 1.5)
        {
            config.FontScale = 1.5f;

            DisplayMetrics metrics = Resources.DisplayMetrics;

            var windowManager = this.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            // Refreshes the metrics from the default display so the scaled density is computed
            // from the current density.
            windowManager.DefaultDisplay.GetMetrics(metrics);

            float scaledDensity = config.FontScale * metrics.Density;

            metrics.ScaledDensity = scaledDensity;

            BaseContext.Resources.UpdateConfiguration(config, metrics);
        }
    }


    public void ViewBrandChoiceResponce()
		{
			// The loading HUD stays up until the continuation dismisses it on the UI thread.
			CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message), -1, CustomAndHudDialog.MaskType.Black, (TimeSpan?)null, null, true, null, null, null);
            try
            {
                // The request runs on a thread-pool task; RunOnUiThread brings the result back to
                // start the next activity.
                System.Threading.Tasks.Task.Run(async () => {

					await APIClient.getInstance().BrandViewResponses(AuthToken, BrandId,"").ContinueWith(tt1 =>
					{
						RunOnUiThread(() =>
						{

							CustomAndHudDialog.Shared.Dismiss(null);
							var intent = new Intent(this, typeof(DialogViewResponceActivity));
							// The server result is passed as the "textUrl" extra along with the
							// icon, title and anonymous flag the results screen shows.
							intent.PutExtra("textUrl", tt1.Result);
							intent.PutExtra("DialogTextIcon", TextIcon);
                            intent.PutExtra("title", BrandlistItems.Title);
                            intent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                            StartActivity(intent);
							OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.SlideOutToLeft);
						});
					});
                });
            }
            catch (Exception ex)
            {
				CustomAndHudDialog.Shared.Dismiss(null);
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        public void SendBrandChoiceResponce()
        {
			// Posts selectedRows for BrandId and maps the reply on the UI thread: "success" shows
			// the success dialog, "failed" or "retry" show a retry prompt, and any other reply
			// shows an unknown-error retry prompt. Each branch dismisses the HUD first.
			CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading_message), -1, CustomAndHudDialog.MaskType.Black, (TimeSpan?)null, null, true, null, null, null);
            try
            {
                System.Threading.Tasks.Task.Run(async () => {

                   await APIClient.getInstance().BrandPostOptionFeedback(AuthToken, BrandId, selectedRows).ContinueWith(t1 =>
                   {

                       RunOnUiThread(() =>
                        {                                                        
                            if (t1.Result == "success")
                            {
								CustomAndHudDialog.Shared.Dismiss(null);
                                DialogHelper.ShowSuccessMsg(this, "OK", "Response successfully posted.", HandleClicked, false);
                            }
                            else if (t1.Result == "failed" || t1.Result == "retry")
                            {
								CustomAndHudDialog.Shared.Dismiss(null);
                                DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Something went wrong", HandleService, false);
                            }
                            else 
                            {
								CustomAndHudDialog.Shared.Dismiss(null);
                                DialogHelper.RetryOrCancel(this, "Retry", "Cancel", "Unknown Error...", HandleService, false);
                            }
                        });
                   });
                });
            }
            catch (Exception ex)
            {
				CustomAndHudDialog.Shared.Dismiss(null);
				Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        public void HandleClicked(bool isClick)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Retry callback: true resends the same selectedRows, so a retry reuses the choice made
        /// before the failure.
        /// </summary>
        public void HandleService(bool isClick)
        {
            try
            {
				if (isClick)
				{
					SendBrandChoiceResponce();
				}
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }


        public override void OnBackPressed()
        {
            // Finishes first, then applies the slide-right exit animation.
            Finish();
            OverridePendingTransition(Resource.Animation.fadein, Resource.Animation.SlideRightOut);
        }

        // listener for ExpandableTextView.IOnExpandStateChangeListener interface to implement expanded or collaps icon
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            // Collapsed: back to four lines with an ellipsis, and the toggle's accessibility text
            // offers the expand action.
            if (!isExpanded)
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.ActionExpand);
                mTxtDec.SetMaxLines(4);
                mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.ActionCollaps);
                // Expanded: no line limit and no ellipsis, and the toggle's accessibility text
                // offers the collapse action.
                mTxtDec.SetMaxLines(Int32.MaxValue);
                mTxtDec.Ellipsize = null;
                ((RelativeLayout.LayoutParams)(txtDescription.LayoutParameters)).Height = mTxtDec.LayoutParameters.Height + txtDescription.GetChildAt(1).LayoutParameters.Height;
            }
        }

        /// <summary>
        /// Wraps the base context before any resources are read, so the font-scale cap applies to
        /// everything this activity inflates.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and phones at
        /// Util.MobileThresholdScaleFactor. A fresh Configuration sets only FontScale, so the other
        /// settings come from the device. Below the cap, the returned context uses the current
        /// configuration unchanged.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            bool isTablet = Util.IsTablet(context, metrics);
            if (isTablet)
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Configuration config = new Configuration();
                    config.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }
            else // mobile devices
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Configuration config = new Configuration();
                    config.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(config);
                }
            }

            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
