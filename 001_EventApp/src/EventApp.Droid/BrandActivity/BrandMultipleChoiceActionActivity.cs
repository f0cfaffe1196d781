/*
 * Shows one multiple-choice brand item, keeps the user's chosen options in step with the local
 * database, and posts them to the server or opens the server's results. OnCreate reads the auth
 * token and brand id, then loads the options and the brand from SQLClient. It builds the list rows
 * and wires every click handler. Option ids picked so far live in selectedRows, which
 * SendMultiBrandResponce uploads. Font scale is capped twice, in AttachBaseContext and in
 * SetTabletFontScaling, before any layout is inflated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Widget;
using Com.MS.Square.Android.Expandabletextview;
using Android.Graphics;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp
{
    [Activity(Label = "", Theme = "@style/Theme.MyAppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class BrandMultipleChoiceActionActivity : AppCompatActivity, ExpandableTextView.IOnExpandStateChangeListener
    {
        private TextView txtBackIcon, txtHeading, ViewResponce, SendResponce, txtTitle, txtIcon;
        private ExpandableTextView txtDescription;
        private NestedListView ListDialogItem;

        /// <summary>
        /// Option records read from the local database for BrandId; each becomes one row in
        /// tableItems.
        /// </summary>
        private List<BrandOptions> listItems = new List<BrandOptions>();
        /// <summary>
        /// Rows bound to the adapter, in the same order as listItems, so a list click position
        /// indexes straight into it.
        /// </summary>
        private List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();
        private LinearLayout RelativeTopNav;
        private Brand BrandlistItems;
        private DialogOptionListAdapter adapter;
        private string TextIcon, AuthToken;
        private int BrandId;
        private bool EnableClientShowResults;
        /// <summary>
        /// Ids of the currently selected options, kept as strings; this is the payload sent by
        /// SendMultiBrandResponce and must match the rows whose Selected is "true".
        /// </summary>
        private List<string> selectedRows = new List<string>();
        private TextView mTxtAnonymous;
        /// <summary>
        /// Marked async void so it can await secure storage; any exception inside the try ends
        /// setup and shows its message as a toast.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestWindowFeature(WindowFeatures.NoTitle);
            // Runs before SetContentView so the layout is inflated with the capped font scale.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.BrandMultipleChoiceAction);
            Util.StatusBarColor(this);
            try
            {
                int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
                AuthToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "AuthToken"));


                // The brand id arrives as a string extra named NotificationId; a value that is not
                // a number throws here and lands in the outer catch.
                BrandId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                TextIcon = Intent.GetStringExtra("DialogTextIcon");
                listItems = SQLClient.getInstance().GetBrandOptionItem(BrandId);
                BrandlistItems = SQLClient.getInstance().GetItemFromBrandList(BrandId);

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtback);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                ListDialogItem = FindViewById<NestedListView>(Resource.Id.listDialogItem);
                txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
                txtIcon = FindViewById<TextView>(Resource.Id.txtIcon);
                txtDescription = FindViewById<ExpandableTextView>(Resource.Id.txtDescription);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.txtAnonymous);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                txtIcon.Text = TextIcon;
                mImgExpColp = FindViewById<ImageButton>(Resource.Id.imgExpColp);

                txtTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                DisplayMetrics metrics = Resources.DisplayMetrics;
                if (!Util.IsTablet(this, metrics))
                {
                    // Posted so it runs after the first layout pass, by which point txtTitle.Text
                    // already holds the brand title set further down. Examples: a 20-character
                    // title gets 33dip, or 28dip when density is 2 or less. A 40-character title
                    // of 8 words gets uniform auto-size and 17px icon padding. A 40-character
                    // title of 3 words gets auto-size only.
                    txtTitle.Post(() =>
                    {
                        var txtTitleText = txtTitle.Text.ToString().Trim().Replace("\n", "");
                        int txtLength = txtTitleText.Length;
                        string[] words = txtTitleText.Trim().Split(' ');
                        float density = Resources.DisplayMetrics.Density;

                        if (txtLength <= 25)
                        {
                            txtTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 33);
                            txtIcon.SetPadding(0, 25, 0, 0);
                            if (density <= 2)
                            {
                                txtTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 28);
                                txtIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, (int)AutoSizeTextType.Uniform);
                            txtIcon.SetPadding(0, 17, 0, 0);
                            if (density <= 2)
                            {
                                txtIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtTitle, (int)AutoSizeTextType.Uniform);
                        }
                    });
                }

                if (Util.IsTablet(this, metrics))
                {
                    // Tablets always use uniform auto-size between 20 and 35 dip in steps of 3 dip
                    // instead of the phone rules above.
                    TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtTitle, 20, 35, 3, (int)Android.Util.ComplexUnitType.Dip);
                }

                mTxtAnonymous.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                if (BrandlistItems != null)
                {
                    txtTitle.Text = BrandlistItems.Title;
                    txtIcon.ContentDescription = BrandlistItems.Title;
                    txtDescription.Text = BrandlistItems.Description;
                    EnableClientShowResults = BrandlistItems.EnableResultToShowInApp;
                    // Overwrites the plain text set two lines up with a version that turns CRLF
                    // into HTML breaks; a null description leaves the text null.
                    txtDescription.Text = BrandlistItems.Description?.Replace("\r\n", "<br>");
                }
                // Uses the null-conditional so a missing brand row hides the description rather
                // than throwing.
                txtDescription.Visibility = (String.IsNullOrEmpty(BrandlistItems?.Description) ? ViewStates.Gone : ViewStates.Visible);
                mTxtAnonymous.Visibility = (BrandlistItems?.EnableResponseAnonymously == true ? ViewStates.Visible : ViewStates.Gone);

                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                ((TextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Bold);

                txtBackIcon.Text = "\uf104";
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                if (listItems.Count > 0)
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        // The adapter takes selection state as the strings "true" and "false", so
                        // the database's 0/non-zero flag is converted here. Selected rows are also
                        // seeded into selectedRows.
                        string isSelectItem = string.Empty;
                        if (listItems[i].IsSelected == 0)
                        {
                            isSelectItem = "false";
                        }
                        else
                        {
                            isSelectItem = "true";
                            selectedRows.Add(listItems[i].subBrandId.ToString());
                        }

                        tableItems.Add(new DialogOptionBaseClass()
                        {
                            Id = listItems[i].subBrandId,
                            OptionTitle = listItems[i].Text,
                            DialogueType = "Multi",
                            Selected = isSelectItem
                        });
                    }
                    // The final true argument is passed through to DialogOptionListAdapter
                    // unchanged; the rows are built with DialogueType "Multi".
                    adapter = new DialogOptionListAdapter(this, tableItems, true);
                    ListDialogItem.Adapter = adapter;


                }
                else
                {
                    // No options for this brand is reported as an error, but the rest of setup
                    // still runs.
                    Toast.MakeText(this, Resources.GetString(Resource.String.SomeErr), ToastLength.Short).Show();
                }

                // Toggles one option. The database flag (1 or 0), the row's Selected string and
                // selectedRows are all updated together so they stay consistent. Redrawing the
                // adapter and announcing the new state lets accessibility services read it out.
                ListDialogItem.ItemClick += (sender, e) =>
                {
                    try
                    {
                        string announce;
                        var item = tableItems[e.Position];
                        if (selectedRows.Exists(x => x == item.Id.ToString()))
                        {
                            selectedRows.Remove(item.Id.ToString());
                            item.Selected = "false";
                            SQLClient.getInstance().IsSelectedMultipleBrandOption(BrandId, item.Id, 0);
                            announce = Resources.GetString(Resource.String.deselected);
                        }
                        else
                        {

                            SQLClient.getInstance().IsSelectedMultipleBrandOption(BrandId, item.Id, 1);
                            selectedRows.Add(item.Id.ToString());
                            item.Selected = "true";
                            announce = Resources.GetString(Resource.String.selected);
                        }
                        adapter.NotifyDataSetChanged();

                        Util.AnnounceTheEvent(this, (announce + " " + item.OptionTitle));
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // Width and height match the parent with weight 1, so SendResponce takes the whole
                // button row when ViewResponce is hidden.
                var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
                {
                    Weight = 1
                };

                if (EnableClientShowResults)
                {
                    ViewResponce.Visibility = ViewStates.Visible;
                }
                else
                {
                    ViewResponce.Visibility = ViewStates.Gone;
                    SendResponce.LayoutParameters = layoutParams;
                }

                // Runs after layout so LineCount is known; a description longer than 4 lines
                // starts collapsed to 4 lines with a trailing ellipsis.
                txtDescription.Post(() =>
                {
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 4)
                    {
                        EllipsizeTextView mTxtDec = (EllipsizeTextView)txtDescription.GetChildAt(0);

                        mTxtDec.SetMaxLines(4);
                        mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
                    }
                });

                ViewResponce.Click += delegate
                {
                    // The connectivity check only avoids starting a request when no active,
                    // connected network is reported.
                    ConnectivityManager connectivity = (ConnectivityManager)GetSystemService(ConnectivityService);
                    if (connectivity.ActiveNetworkInfo != null && connectivity.ActiveNetworkInfo.IsConnected)
                    {
                        ViewMultiBrandResponce();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.NoInternetConnection), ToastLength.Short).Show();
                    }
                };
                SendResponce.Click += delegate
                {
                    // Sending needs at least one selected option and a network; each failed
                    // condition shows its own toast.
                    if (selectedRows.Count > 0)
                    {
                        ConnectivityManager connectivity = (ConnectivityManager)GetSystemService(ConnectivityService);
                        if (connectivity.ActiveNetworkInfo != null && connectivity.ActiveNetworkInfo.IsConnected)
                        {
                            SendMultiBrandResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.NoInternetConnection), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.SelectOptionMsg), ToastLength.Short).Show();
                    }
                };

                // Lets OnExpandStateChanged switch between 4 lines and full length when the user
                // expands or collapses.
                txtDescription.SetOnExpandStateChangeListener(this);


                txtBackIcon.Click += (sender, e) =>
                {
                    OnBackPressed();
                };



                ((TextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;

                if (!string.IsNullOrEmpty(BrandlistItems?.Description))
                {
                    // Both CRLF and bare LF become double breaks. CRLF is replaced first, so its
                    // CR is not left behind. Runs of four breaks are then folded to two. Example:
                    // "a\r\n\r\nb" becomes "a<br><br><br><br>b", then "a<br><br>b".
                    var newText = BrandlistItems.Description.Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                    newText = newText.Replace("<br><br><br><br>", "<br><br>");
                    Display display = this.WindowManager.DefaultDisplay;
                    var ftHelper = new FlowTextHelper(this);
                    ftHelper.tryFlowTextWithoutImage(newText, null, txtDescription, display, 20);
                    ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = MatchOptions.All;
                    // The text finally shown comes from the raw Description passed through
                    // SetTextViewHTML, after the flow helper has used newText.
                    Util.SetTextViewHTML((EllipsizeTextView)txtDescription.GetChildAt(0), this, BrandlistItems.Description);
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Applies only below API 24 on tablets; it caps the font scale at 1.5. ScaledDensity is
        /// recomputed so scaled sizes follow the cap. Example: density 2.0 with scale capped at 1.5
        /// gives ScaledDensity 3.0.
        /// </summary>
        private void SetTabletFontScaling()
        {
            var configuration = this.Resources.Configuration;
            float fontScale = this.Resources.Configuration.FontScale;

            if (((int)Android.OS.Build.VERSION.SdkInt) < 24 && Util.IsTablet(this))
            {
                if (fontScale > 1.5f)
                {
                    configuration.FontScale = 1.5f;
                    DisplayMetrics metrics = this.Resources.DisplayMetrics;
                    var wm = this.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                    wm.DefaultDisplay.GetMetrics(metrics);
                    metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                    this.BaseContext.Resources.UpdateConfiguration(configuration, metrics);
                }
            }
        }

        /// <summary>
        /// Shows the loading HUD, then fetches responses on a background task with an empty third
        /// argument. The continuation moves to the UI thread to dismiss the HUD and open
        /// DialogViewResponceActivity. The server result is passed there as the "textUrl" extra.
        /// The catch covers only work done before Task.Run returns; the background continuation
        /// runs outside it.
        /// </summary>
        public void ViewMultiBrandResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black);
            try
            {

                Task.Run(async () =>
                {
                    await APIClient.getInstance().BrandViewResponses(AuthToken, BrandId, "").ContinueWith((tt1) =>
                    {
                        RunOnUiThread(() =>
                        {
                            CustomAndHudDialog.Shared.Dismiss();
                            Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                            intent.PutExtra("textUrl", tt1.Result);
                            intent.PutExtra("DialogTextIcon", TextIcon);
                            // Reads BrandlistItems without a null check, so this path assumes the
                            // brand row was found in OnCreate.
                            intent.PutExtra("title",BrandlistItems.Title);
                            intent.PutExtra("isAnonymous", BrandlistItems.EnableResponseAnonymously);
                            StartActivity(intent);
                            OverridePendingTransition(Resource.Animation.trans_anim_bottom_to_top, Resource.Animation.hold);

                        });
                    });
                });


            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Posts selectedRows for BrandId on a background task. Only the exact result "success"
        /// counts as posted; "failed", "retry" and any other string all show the internal-error
        /// message. Each branch dismisses the HUD before showing its dialog.
        /// </summary>
        public void SendMultiBrandResponce()
        {
            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black);
            try
            {

                Task.Run(async () =>
                {
                    await APIClient.getInstance().BrandPostOptionFeedback(AuthToken, BrandId, selectedRows).ContinueWith((t1) =>
                    {
                        RunOnUiThread(() =>
                        {
                            if (t1.Result == "success")
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, "OK", "Response successfully posted.", HandleClicked, false);
                            }
                            else if(t1.Result == "failed" || t1.Result == "retry"){
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.InternalErr), HandleClicked, false);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss();
                                DialogHelper.ShowSuccessMsg(this, "OK", Resources.GetString(Resource.String.InternalErr), HandleClicked, false);
                            }
                        });
                    });
                });


            }
            catch (Exception ex)
            {
                CustomAndHudDialog.Shared.Dismiss();
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Callback for the result dialogs; it does nothing, so closing a dialog leaves the user on
        /// this screen.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }

        /// <summary>
        /// Finishes before setting the slide-down transition so the close animation applies to this
        /// activity's exit.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.bottom_to_top_anim);
        }

        /// <summary>
        /// Assigned in OnCreate; OnExpandStateChanged updates its content description so
        /// accessibility reads the matching see more or see less label.
        /// </summary>
        private ImageButton mImgExpColp;

        /// <summary>
        /// Collapsed state restores the 4-line ellipsized view. Expanded state removes the line
        /// limit and ellipsis. The container's height becomes the sum of the layout heights of the
        /// text child and child 1.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            if (!isExpanded)
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.seemore);
                mTxtDec.SetMaxLines(4);
                mTxtDec.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.seemin);
                mTxtDec.SetMaxLines(int.MaxValue);
                mTxtDec.Ellipsize = null;
                RelativeLayout.LayoutParams layoutParams = (RelativeLayout.LayoutParams)txtDescription.LayoutParameters;
                layoutParams.Height = mTxtDec.LayoutParameters.Height + txtDescription.GetChildAt(1).LayoutParameters.Height;
            }
        }

        /// <summary>
        /// Replaces the base context before resources are used, so every resource lookup in this
        /// activity sees the capped font scale.
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));

        }
        /// <summary>
        /// Caps the system font scale at Util.TabFontScaleFactor on tablets and
        /// Util.MobileThresholdScaleFactor on phones. The new Configuration sets only FontScale,
        /// which is applied as an override on the context's own configuration. When the scale is
        /// within the limit, the context's current configuration is reused unchanged.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            DisplayMetrics dm = context.Resources.DisplayMetrics;

            if (Util.IsTablet(context, dm))
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(configuration);           //Set in API Level 17.
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
                    configuration.FontScale = Util.MobileThresholdScaleFactor;

                    return context.CreateConfigurationContext(configuration);           //Set in API Level 17.
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration); //Set in API Level 17.
        }

    }

}
