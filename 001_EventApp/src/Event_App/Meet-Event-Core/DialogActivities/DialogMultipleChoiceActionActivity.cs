/*
 * Shows one multiple-choice dialogue, loaded from the local SQL store by the notification id
 * passed in the intent, as a list of options the user can toggle. Outside a survey, the selection
 * goes to the server with SendMultiDailogResponce and the results open through
 * ViewMultiDailogResponce. When the dialogue belongs to a survey (ParentQuestionnaireId > 0), the
 * two bottom buttons become back/next: Next stores the answer locally, moves to the neighbouring
 * question, and posts the whole survey on the last one. selectedRows, deletedRows, isAnswered and
 * the dialogue's flags are shared by the click handlers and decide which adapter is used and which
 * buttons show. AttachBaseContext caps the font scale before OnCreate inflates the layout.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.MS.Square.Android.Expandabletextview;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Core.Model;
using EventApp.CustomAndHud;
using EventApp.CustomView.RewardsToastMessages;
using EventApp.HelperClasses;
using UserStateManagement.Standard.Helpers;
using UserStateManagement.Standard.Model;

namespace EventApp
{
    /// <summary>
    /// Orientation is fixed to portrait and the activity label is empty; the theme comes from the
    /// app's style resources.
    /// </summary>
    [Activity(Theme = "@style/Theme.MyAppTheme", Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DialogMultipleChoiceActionActivity : AndroidX.AppCompat.App.AppCompatActivity, ExpandableTextView.IOnExpandStateChangeListener, Android.Views.View.IOnClickListener
    {
        // GUI Components
        TextView txtThumbIcon, txtBackIcon, txtHeading;
        /// <summary>
        /// Outside a survey these buttons open the response view and post the selection; in survey
        /// mode they are relabelled back and next and routed through OnClick.
        /// </summary>
        TextView ViewResponce, SendResponce;
        TextView txtDialogTitle, txtDialogIcon;
        ImageView imgThumbUrl;
        ExpandableTextView txtDescription;
        NestedListView ListDialogItem;
        LinearLayout LytDescription, LytThumbImage, RelativeTopNav;

        //other variables
        EventApp.Models.Dialogue DialoguelistItems;
        /// <summary>
        /// Option rows for this notification and event as stored locally; a nonzero IsSelected
        /// marks an option chosen earlier.
        /// </summary>
        List<EventApp.Models.NotificationOptions> listItems = new List<EventApp.Models.NotificationOptions>();
        /// <summary>
        /// One entry per listItems row, in the same order, so the ItemClick position indexes both
        /// the adapter and this list.
        /// </summary>
        List<DialogOptionBaseClass> tableItems = new List<DialogOptionBaseClass>();

        /// <summary>
        /// Ids of the currently selected options, kept as strings; this list is what gets posted
        /// and what ItemClick compares against item.Id.ToString().
        /// </summary>
        List<string> selectedRows = new List<string>();
        /// <summary>
        /// Ids deselected during this visit; after a successful post or a survey Next they are
        /// written back to the local store as unselected.
        /// </summary>
        List<string> deletedRows = new List<string>();

        /// <summary>
        /// The current list adapter; it may be swapped for DialogsUnSelectedAdapter, and ItemClick
        /// refreshes whichever one is assigned.
        /// </summary>
        BaseAdapter<DialogOptionBaseClass> adapter;
        /// <summary>
        /// DialogTextIcon arrives as an intent extra, is shown as the dialogue glyph and is
        /// forwarded to the response view; ResponseCode is copied from the dialogue's Code.
        /// </summary>
        string DialogTextIcon,ResponseCode;
        string AuthToken;
        /// <summary>
        /// When false, the previous/view area is hidden and the next area is given the full row
        /// width.
        /// </summary>
        bool EnableClientShowResults;
        int GlobleEventId;
        int NotificationId;

        /// <summary>
        /// True once any stored option is selected or after a successful post; together with
        /// IsRespondOnlyOnce it locks the list.
        /// </summary>
        bool isAnswered = false;

        TextView mTxtAnonymous;
        TextView mTxtMyResponse;
        LinearLayout mLinBottom, mLinMid,mLinList;
        /// <summary>
        /// Mirrors the last state reported to OnExpandStateChanged, so a list tap can collapse the
        /// description first.
        /// </summary>
        bool isTextExpanded = false;
        /// <summary>
        /// The description with line breaks turned into HTML breaks; ApplyDescriptionFlow flows
        /// this text around the thumbnail.
        /// </summary>
        string description;
        /// <summary>
        /// Set when this survey question is at or past the last index; Next then submits the survey
        /// instead of opening another question.
        /// </summary>
        bool isLastItem = false;

        TextView mTxtSurveyCounter, mTxtSurveyOrderId;
        Button mBtnNextArrow,mBtnBackArrow;
        RelativeLayout mRelNext, mRelPrev;

        /// <summary>
        /// Only its content description is changed, between the expand and collapse strings, for
        /// accessibility.
        /// </summary>
        ImageButton mImgExpColp; //for acc

        /// <summary>
        /// Prefix for the secure-storage keys that hold the token and event id.
        /// </summary>
        int AppId;
        /// <summary>
        /// Runs as async void, so it returns to the framework at the first await and the rest of
        /// setup finishes later. Everything after the awaits sits in one try; an exception shows
        /// its message as a toast and skips the rest of the block, while the three calls after the
        /// catch still run.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must come before SetContentView, since window features can't be requested once
            // content is set.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            // Runs before the layout is inflated so that the adjusted scaled density applies to
            // its text.
            SetTabletFontScaling();
            SetContentView(Resource.Layout.DialogMultipleChoiceAction);
            Util.StatusBarColor(this);

            try
            {
                // Read first because the keys for the token and the event id are built from the
                // app id.
                AppId =  await HelperClasses.AndroidSecureStorage.GetInstance().GetCurrentAppId();

                AuthToken = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "AuthToken"));
                var eventIdText = await HelperClasses.AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(AppId, "GlobalEventId"));

                // Convert.ToInt32 turns a null string into 0 and throws on non-numeric text, which
                // the catch below reports.
                GlobleEventId = Convert.ToInt32(eventIdText);
                // The id travels as a string extra and is parsed here; every SQL lookup and API
                // call below is keyed by it.
                NotificationId = Convert.ToInt32(Intent.GetStringExtra("NotificationId"));
                DialogTextIcon = Intent.GetStringExtra("DialogTextIcon");

                // The notification is marked read before its dialogue is loaded.
                SQLClient.getInstance().updateIsRead(NotificationId);
                // May be null; only the next block checks it, and later lines read it directly, so
                // a null result ends up in the catch below.
                DialoguelistItems = SQLClient.getInstance().GetItemFromDialogues(NotificationId);
                if (DialoguelistItems != null)
                {
                    // Only stand-alone dialogues record a view event here.
                    if (!DialoguelistItems.IsPartOfSurvey)
                    {
                        AnalyticsClient.Instance.TrackDialogueView(NotificationId, AuthToken, "Dialog Multiple Choice");
                    }

                    ResponseCode = DialoguelistItems.Code;
                    EnableClientShowResults = DialoguelistItems.EnableClientShowResults;
                }
                

                txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
                txtHeading = FindViewById<TextView>(Resource.Id.txtHeading);
                ViewResponce = FindViewById<TextView>(Resource.Id.ViewResponce);
                SendResponce = FindViewById<TextView>(Resource.Id.SendResponce);
                ListDialogItem = FindViewById<NestedListView>(Resource.Id.ListDialogItem);
                txtDialogTitle = FindViewById<TextView>(Resource.Id.txtDialogTitle);
                txtDialogIcon = FindViewById<TextView>(Resource.Id.txtDialogIcon);
                txtThumbIcon = FindViewById<TextView>(Resource.Id.txtThumbIcon);
                mTxtAnonymous = FindViewById<TextView>(Resource.Id.mTxtAnonymous);
                mTxtMyResponse = FindViewById<TextView>(Resource.Id.mTxtMyResponse);
                mLinBottom = FindViewById<LinearLayout>(Resource.Id.mLinBottom);
                mLinMid = FindViewById<LinearLayout>(Resource.Id.mLinMid);
                mLinList = FindViewById<LinearLayout>(Resource.Id.mLinList);
                mTxtSurveyCounter = FindViewById<TextView>(Resource.Id.mTxtSurveyCounter);
                mTxtSurveyOrderId = FindViewById<TextView>(Resource.Id.mTxtSurveyOrderId);
                txtDescription = FindViewById<ExpandableTextView>(Resource.Id.txtDialogDescription);
                imgThumbUrl = FindViewById<ImageView>(Resource.Id.imgThumbUrl);
                LytThumbImage = FindViewById<LinearLayout>(Resource.Id.ll_thumb_image);
                RelativeTopNav = FindViewById<LinearLayout>(Resource.Id.RelativeTopNav);
                mBtnNextArrow = FindViewById<Button>(Resource.Id.mBtnNextArrow);
                mBtnBackArrow = FindViewById<Button>(Resource.Id.mBtnBackArrow);
                mRelNext = FindViewById<RelativeLayout>(Resource.Id.mRelNext);
                mRelPrev = FindViewById<RelativeLayout>(Resource.Id.mRelPrev);
                mImgExpColp = FindViewById<ImageButton>(Resource.Id.mImgExpColp); //for acc

                // Both arrow buttons use the icon font, and their glyph codes are set just below.
                mBtnNextArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mBtnBackArrow.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                mBtnNextArrow.Text = "\uf105";
                mBtnBackArrow.Text = "\uf104";
                txtDialogIcon.Text = DialogTextIcon;
                txtDialogTitle.Text = DialoguelistItems.Title;

                //change fontcolor
                txtDialogIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                // On phones the title size is chosen after layout; tablets use the autosize range
                // set further down.
                DisplayMetrics disMetrics = Resources.DisplayMetrics;
                if (!Util.IsTablet(this, disMetrics))
                {
                    // Post defers the work until the view has been laid out, when its text and
                    // line count are available.
                    txtDialogTitle.Post(() =>
                    {
                        // Newlines are dropped before the length and word count are taken, so a
                        // wrapped title is measured as one line.
                        var str = this.txtDialogTitle.Text.ToString().Trim().Replace("\n", "");
                        var len = str.Length;
                        var words = str.Split(' ');

                        var deviceDensity = Resources.DisplayMetrics.Density;
                        var fontScale = Resources.Configuration.FontScale;

                        var numOfLines = txtDialogTitle.LineCount;

                        // Example: "Choose your session" has 19 characters, so it gets 33dip with
                        // 25 top padding on the icon, or 28dip and 18 on density 2 or lower. A
                        // 40-character title of 8 words uses uniform autosize with padding 17 (13
                        // on low density). Over 25 characters with 5 or fewer, or more than 15,
                        // words falls to autosize alone.
                        if (len <= 25)
                        {
                            txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 33);
                            txtDialogIcon.SetPadding(0, 25, 0, 0);

                            if (deviceDensity <= 2)
                            {
                                txtDialogTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 28);
                                txtDialogIcon.SetPadding(0, 18, 0, 0);
                            }
                        }
                        else if (words.Length <= 15 && words.Length > 5)
                        {
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                            txtDialogIcon.SetPadding(0, 17, 0, 0);

                            if (deviceDensity <= 2)
                            {
                                txtDialogIcon.SetPadding(0, 13, 0, 0);
                            }
                        }
                        else
                        {
                            AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(txtDialogTitle, AndroidX.Core.Widget.TextViewCompat.AutoSizeTextTypeUniform);
                        }

                    });
                }

                // On tablets the title autosizes uniformly between 20 and 35 dip in 3-dip steps.
                if (Util.IsTablet(this, disMetrics))
                {
                    //scale font for tablet
                    AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(txtDialogTitle, 20, 35, 3, (int)ComplexUnitType.Dip);
                }
                    

                //added for the description extra space
                description = (DialoguelistItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
                // Each newline becomes a double break, so "A\n\nB" first becomes four breaks and
                // is collapsed here to "A<br><br>B"; a single pass leaves longer runs partly
                // collapsed.
                description = description.Replace("<br><br><br><br>", "<br><br>"); //remove extra spaces


                // Visibility depends on the raw Description, not on the converted string.
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    txtDescription.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtDescription.Visibility = ViewStates.Gone;
                }


                // With no thumbnail both the magnifier icon and the image are hidden; otherwise
                // the URL is loaded through the cached image loader with a placeholder.
                if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    txtThumbIcon.Visibility = ViewStates.Gone;
                    imgThumbUrl.Visibility = ViewStates.Gone;
                }
                else if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
                {
                    MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.mainImageloader).Into(imgThumbUrl);
                }
                else
                {
                    imgThumbUrl.SetImageResource(Resource.Drawable.mainImageloader);
                }


                // Header, icons, title and buttons get their typefaces from FontFactory; the
                // description's inner text view is styled on the next line.
                txtHeading.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
                txtDialogTitle.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                 ((EllipsizeTextView)txtDescription.GetChildAt(0)).SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);

                mTxtAnonymous.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                SendResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);
                ViewResponce.SetTypeface(FontFactory.GetFontMedium(this), TypefaceStyle.Normal);

                // Glyph codes in the icon font for the thumbnail and back icons.
                txtThumbIcon.Text = "\uf002";
                txtBackIcon.Text = "\uf104";
                // The thumbnail icon stays black whatever the theme's top-nav colours are.
                txtThumbIcon.SetTextColor(Android.Graphics.Color.Black);

                //change background
                RelativeTopNav.SetBackgroundColor(Android.Graphics.Color.ParseColor(Utils.topNavBackgroundColor));

                //change fonticon and header
                txtBackIcon.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtHeading.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                txtDialogTitle.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                //change font color
                mTxtAnonymous.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                // The anonymous label shows only when the dialogue accepts anonymous responses.
                mTxtAnonymous.Visibility = DialoguelistItems.EnableResponseAnonymously ? ViewStates.Visible : ViewStates.Gone;

                // Replaces the empty initial list with the stored options for this notification in
                // the current event.
                listItems = SQLClient.getInstance().GetNotificationOptionsItem(NotificationId, GlobleEventId);

                // Weight 1 lets the next area fill the row when the previous area is hidden.
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                layoutParams.Weight = 1.0f;
                if (EnableClientShowResults) //enable the response
                {
                    mRelPrev.Visibility = ViewStates.Visible;
                }
                else
                {
                    mRelPrev.Visibility = ViewStates.Gone;
                    mRelNext.LayoutParameters = layoutParams;
                }

                // With no options a toast is shown and no adapter is assigned, but all handlers
                // below are still attached.
                if (listItems.Count > 0)
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        string isSelected = string.Empty;

                        // Zero means not chosen; any other value counts as chosen and seeds
                        // selectedRows, so a re-send includes the earlier choices.
                        if (listItems[i].IsSelected == 0)
                        {
                            isSelected = "false";
                        }
                        else 
                        {
                            isSelected = "true";
                            selectedRows.Add(listItems[i].NotificationItemId.ToString());
                            isAnswered = true; //Means already poll is answered

                        }

                        // Selected is kept as the strings "true"/"false", and each row is tagged
                        // "Multi" for the adapter.
                        tableItems.Add(new DialogOptionBaseClass()
                        {
                            Id = listItems[i].NotificationItemId,
                            OptionTitle = listItems[i].Text,
                            DialogueType = "Multi",
                            Selected = isSelected
                        });
                    }

                    // Tells the adapter whether rows accept taps; a respond-once dialogue that
                    // already has an answer is locked.
                    bool isEnableClickReply; //for respond onloy once false
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered)
                    {
                        isEnableClickReply = false;
                    }
                    else
                    {
                        isEnableClickReply = true;
                    }

                    // An unfinished survey overrides the lock, so its questions stay editable
                    // until the survey is submitted.
                    if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
                    {
                        isEnableClickReply = true;
                    }

                    adapter = new DialogOptionListAdapter(this, tableItems, isEnableClickReply);
                    #region "Show ViewResponce Button"
                    // For an answered respond-once dialogue the list is replaced by the
                    // closed-response text and the next area is hidden. If the previous area is
                    // also gone, the whole bottom bar is removed and the middle section takes
                    // weight 7.1.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered) //for replace my list with static text "my response closed"
                    {
                        mTxtMyResponse.Visibility = ViewStates.Visible;
                        mRelNext.Visibility = ViewStates.Gone;

                        if (mRelPrev.Visibility == ViewStates.Gone)
                        {
                            mLinBottom.Visibility = ViewStates.Gone;
                            LinearLayout.LayoutParams linParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0);
                            linParam.Weight = 7.1f;
                            mLinMid.LayoutParameters = linParam;
                        }
                        else
                        {
                            mLinBottom.Visibility = ViewStates.Visible;
                        }
                        adapter = null;
                        // Replaces the option adapter with DialogsUnSelectedAdapter for the locked
                        // state.
                        adapter = new DialogsUnSelectedAdapter(this, tableItems, isEnableClickReply);

                        // Inside an unfinished survey the closed text is hidden again and the
                        // normal option adapter is restored.
                        if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mTxtMyResponse.Visibility = ViewStates.Gone;
                            adapter = null;
                            adapter = new DialogOptionListAdapter(this, tableItems, isEnableClickReply);
                        }
                    }
                    #endregion

                    // The adapter chosen above is attached to the list.
                    ListDialogItem.Adapter = adapter;

                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.toastNotifClose), ToastLength.Short).Show();
                }

                // Toggles the tapped option, updating both id lists and the row's Selected string.
                ListDialogItem.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
                {
                    string msg = string.Empty;
                    // ExpandableTextView's second child is its expand/collapse toggle; clicking it
                    // collapses the description before the tap is handled.
                    if (isTextExpanded)
                    {
                        //expanded, click and colpse
                        txtDescription.GetChildAt(1).PerformClick(); //mTxtExpColp
                    }

                    // Taps are ignored for an answered respond-once dialogue, unless it is a
                    // question in a survey that hasn't been submitted yet.
                    if (DialoguelistItems.IsRespondOnlyOnce && isAnswered) //for respond onloy once false
                    {
                        if(DialoguelistItems.ParentQuestionnaireId <= 0 || SurveyUtility.CheckIfSurveyAnswered())
                        {
                            return;
                        }
                    
                    }
                    try
                    {
                        var item = tableItems[e.Position];
                        // Example: option 12 was preselected; one tap gives selected [] and
                        // deleted ["12"], and a second tap gives selected ["12"] and deleted [].
                        if (selectedRows.Exists(x => x == item.Id.ToString()))
                        {
                            deletedRows.Add(item.Id.ToString());
                            selectedRows.Remove(item.Id.ToString());
                            item.Selected = "false";
                            msg = Resources.GetString(Resource.String.statusUnSelected);
                        }
                        else
                        {
                            selectedRows.Add(item.Id.ToString());
                            deletedRows.Remove(item.Id.ToString());
                            item.Selected = "true";
                            msg = Resources.GetString(Resource.String.statusSelected);
                        }
                        // Redraws the rows so each one reflects its new Selected value.
                        adapter.NotifyDataSetChanged(); //view refresh

                        // Reads the selected or unselected status plus the option title aloud for
                        // accessibility services.
                        Util.AnnounceTheEvent(this, msg + " " + item.OptionTitle);
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                    }
                };

                // The magnifier icon opens ThumbnailUrl in an external image viewer, while the
                // image itself opens ImageUrl.
                txtThumbIcon.Click += delegate
                {
                    Intent intent = new Intent(Intent.ActionView);
                    Android.Net.Uri uri = Android.Net.Uri.Parse(DialoguelistItems.ThumbnailUrl);
                    intent.SetDataAndType(uri, "image/*");
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                };

                imgThumbUrl.Click += delegate
                {
                    Intent intent = new Intent(Intent.ActionView);
                    Android.Net.Uri uri = Android.Net.Uri.Parse(DialoguelistItems.ImageUrl);
                    intent.SetDataAndType(uri, "image/*");
                    StartActivity(intent);
                    OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                };


                // After layout, a description longer than six lines is clamped to six with an end
                // ellipsis, matching the collapsed state set in OnExpandStateChanged.
                txtDescription.Post(() =>
                {
                    if (((EllipsizeTextView)txtDescription.GetChildAt(0)).LineCount > 6)
                    {
                        var descriptionView = (EllipsizeTextView)txtDescription.GetChildAt(0);
                        descriptionView.SetMaxLines(6);
                        descriptionView.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    }
                });

                // A connection check comes first, and without a connection only a toast is shown.
                // In survey mode, SetOnClickListener(this) below replaces the listener behind this
                // Click handler, so taps go to OnClick instead.
                ViewResponce.Click += delegate
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                    {
                        ViewMultiDailogResponce();
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.networkConnection), ToastLength.Short).Show();
                    }
                };

                // At least one option must be selected before the connection check and the post.
                SendResponce.Click += delegate
                {
                    if (selectedRows.Count > 0)
                    {
                        ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                        NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                        if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                        {
                            SendMultiDailogResponce();
                        }
                        else
                        {
                            Toast.MakeText(this, Resources.GetString(Resource.String.networkConnection), ToastLength.Short).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.toastNoOptionSelected), ToastLength.Short).Show();
                    }
                };

                txtBackIcon.Click += delegate
                {
                    OnBackPressed();
                };

                #region "Survey Dialog other arrangements"
                // Survey mode: shows the position counter, relabels the buttons as next and back,
                // and sends all four controls to OnClick.
                if (DialoguelistItems.ParentQuestionnaireId > 0)
                {
                    //populate
                    mTxtSurveyOrderId.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Visibility = ViewStates.Visible;
                    mTxtSurveyCounter.Text = " / " + SurveyUtility.surveyList.Count;
                    // Integer addition happens before the string concatenation, so IndentityId 2
                    // shows "3"; with 5 survey items the counter beside it reads " / 5".
                    mTxtSurveyOrderId.Text = DialoguelistItems.IndentityId + 1 + "" ;
                    mTxtSurveyCounter.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
                    mTxtSurveyOrderId.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
                    
                    mTxtSurveyCounter.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));
                    mTxtSurveyOrderId.SetTextColor(Android.Graphics.Color.ParseColor(Utils.topNavForegroundColor));

                    // Both halves get weight 0.5, so back and next split the bottom row evenly.
                    LinearLayout.LayoutParams layoutParams1 = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                    layoutParams1.Weight = 0.5f;

                    mLinBottom.Visibility = ViewStates.Visible;
                    mRelNext.Visibility = ViewStates.Visible;
                    mBtnNextArrow.Visibility = ViewStates.Visible;
                    mBtnBackArrow.Visibility = ViewStates.Visible;
                    mRelPrev.Visibility = ViewStates.Visible;

                    mRelNext.LayoutParameters = layoutParams1;
                    mRelPrev.LayoutParameters = layoutParams1;

                    SendResponce.Text = Resources.GetString(Resource.String.next);
                    ViewResponce.Text = Resources.GetString(Resource.String.back);

                    SendResponce.SetOnClickListener(this);
                    ViewResponce.SetOnClickListener(this);

                    mBtnNextArrow.SetOnClickListener(this);
                    mBtnBackArrow.SetOnClickListener(this);

                    // The first question has nothing before it, so the back controls are hidden.
                    if (DialoguelistItems.IndentityId == 0)
                    {
                        mRelPrev.Visibility = ViewStates.Gone;
                        mBtnBackArrow.Visibility = ViewStates.Gone;
                    }
                    // On the last question next becomes done and the arrow is hidden; an already
                    // submitted respond-once survey hides the next area entirely.
                    if (DialoguelistItems.IndentityId >= SurveyUtility.surveyList.Count - 1)
                    {
                        isLastItem = true;
                        SendResponce.Text = Resources.GetString(Resource.String.done);
                        mBtnNextArrow.Visibility = ViewStates.Gone;
                        if (DialoguelistItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                        {
                            mRelNext.Visibility = ViewStates.Gone;
                        }
                    }

                } 
                #endregion

            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
            }

            // Runs even after a failure in the try block and lays the description out around the
            // thumbnail.
            ApplyDescriptionFlow();
            // Static flag on DialogActivity, set whenever this screen opens.
            DialogActivity.isBackFromDialogue = true;
            // Registered last, so expand events begin only after setup has finished.
            txtDescription.SetOnExpandStateChangeListener(this);
        }


        void SetTabletFontScaling()
        {
            var currentConfiguration = Resources.Configuration;
            var fontScale = Resources.Configuration.FontScale;
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.N)
            {
                if (Util.IsTablet(this) && fontScale > 1.5f)
                {
                    currentConfiguration.FontScale = 1.5f;
#pragma warning disable 618
                    var metrics = Resources.DisplayMetrics;
                    this.GetSystemService(WindowService).JavaCast<Android.Views.IWindowManager>().DefaultDisplay.GetMetrics(metrics);

                    metrics.ScaledDensity = currentConfiguration.FontScale * metrics.Density;
                    BaseContext.Resources.UpdateConfiguration(currentConfiguration, metrics);
#pragma warning restore 618

                }
            }
        }
        /// <summary>
        /// On a first launch OnCreate may still be awaiting storage, so the fields are null and
        /// OnCreate's own call does the layout. On a later restart the description is laid out
        /// again.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (DialoguelistItems != null && description != null)
                ApplyDescriptionFlow();
        }

        /// <summary>
        /// With both a thumbnail and a description, the text is anchored right of the image and
        /// flowed around it (argument 12); otherwise it is flowed without the image (argument 20).
        /// Afterwards auto-linking is enabled and, if present, the raw Description is rendered as
        /// HTML into the inner text view. Any exception is swallowed.
        /// </summary>
        private void ApplyDescriptionFlow()
        {
            try
            {
                if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl) && !string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    var displayObj = this.WindowManager.DefaultDisplay;
                    // Cleared before the layout rule and the flow helper fill it again.
                    txtDescription.Text = "";
                    ((RelativeLayout.LayoutParams)txtDescription.LayoutParameters).AddRule(LayoutRules.RightOf, Resource.Id.imgThumbUrl);
                    new HelperClasses.FlowTextHelper(this).tryFlowText(description, imgThumbUrl, txtDescription, displayObj, 12);

                    // Raises the image and its icon above the description that now overlaps their
                    // area.
                    imgThumbUrl.BringToFront();
                    txtThumbIcon.BringToFront();
                }
                else
                {
                    var displayObj = this.WindowManager.DefaultDisplay;
                    new HelperClasses.FlowTextHelper(this).tryFlowTextWithoutImage(description, imgThumbUrl, txtDescription, displayObj, 20);
                }
                txtThumbIcon.BringToFront();

                ((EllipsizeTextView)txtDescription.GetChildAt(0)).AutoLinkMask = Android.Text.Util.MatchOptions.All;
                if (!String.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    Util.SetTextViewHTML((EllipsizeTextView)txtDescription.GetChildAt(0), this, DialoguelistItems.Description);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows a modal loading overlay, then fetches the responses on a pool thread and handles
        /// the result back on the UI thread. An empty result gives a try-again toast. Otherwise the
        /// result string is passed as "textUrl" to DialogViewResponceActivity, along with the icon,
        /// title and anonymous flag.
        /// </summary>
        public void ViewMultiDailogResponce()
        {
            CustomAndHudDialog.Shared
               .Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
            try
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await APIClient.getInstance().ViewResponses(AuthToken, NotificationId, "").ContinueWith(t1 =>
                    {
                        // The continuation runs on a pool thread, so dismissing the overlay and
                        // starting the activity are marshalled to the UI thread.
                        RunOnUiThread(() =>
                        {
                            if (string.IsNullOrEmpty(t1.Result))
                            {
                                CustomAndHudDialog.Shared.Dismiss(null);
                                Toast.MakeText(this, Resources.GetString(Resource.String.toastTryAgain), ToastLength.Short).Show();
                            }
                            else
                            {

                                CustomAndHudDialog.Shared.Dismiss(null);
                                Intent intent = new Intent(this, typeof(DialogViewResponceActivity));
                                intent.PutExtra("textUrl", t1.Result.ToString());
                                intent.PutExtra("DialogTextIcon", DialogTextIcon.ToString());
                                intent.PutExtra("title", DialoguelistItems.Title.ToString());
                                intent.PutExtra("isAnonymous", DialoguelistItems.EnableResponseAnonymously);
                                StartActivity(intent);
                                OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);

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

        /// <summary>
        /// Posts selectedRows on a pool thread and handles the reply on the UI thread. On "success"
        /// it stores selected ids as 1 and deleted ids as 0, marks the notification answered, then
        /// locks the list or shows next and opens a success dialog. "failed", "retry" and any other
        /// reply all dismiss the overlay and show the same try-again message.
        /// </summary>
        public void SendMultiDailogResponce()
        {
            CustomAndHudDialog.Shared
               .Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);

            try
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await APIClient.getInstance().PostOptionFeedback(AuthToken, NotificationId, selectedRows).ContinueWith(t1 =>
                    {
                        RunOnUiThread(() =>
                        {
                            if (t1.Result == "success")
                            {

                                // The ids are parsed back to int for the local store; deleted ids
                                // are written after the selected ones.
                                foreach (string itemId in selectedRows)
                                {
                                    SQLClient.getInstance().IsSelectedMultipleNotificationOption(NotificationId, Int32.Parse(itemId), 1);
                                }
                                foreach (string itemId in deletedRows)
                                {
                                    SQLClient.getInstance().IsSelectedMultipleNotificationOption(NotificationId, Int32.Parse(itemId), 0);
                                }
                                isAnswered = true;
                                SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");

                                //for sigle time response
                                if (DialoguelistItems.IsRespondOnlyOnce && isAnswered) //for replace my list with static text "my response closed"
                                {
                                    mTxtMyResponse.Visibility = ViewStates.Visible ;
                                    mRelNext.Visibility = ViewStates.Gone;

                                    if (mRelPrev.Visibility == ViewStates.Gone)
                                    {
                                        mLinBottom.Visibility = ViewStates.Gone;
                                        LinearLayout.LayoutParams linParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0);
                                        linParam.Weight = 7.1f;
                                        mLinMid.LayoutParameters = linParam;
                                    }
                                    else
                                    {
                                        mLinBottom.Visibility = ViewStates.Visible;
                                    }
                                    adapter = null;
                                    adapter = new DialogsUnSelectedAdapter(this, tableItems, false);
                                    ListDialogItem.Adapter = adapter;
                                }
                                else
                                {
                                    // Without the respond-once rule the next area stays visible so
                                    // the answer can be changed and sent again.
                                    mRelNext.Visibility = ViewStates.Visible;
                                }

                                CustomAndHudDialog.Shared.Dismiss(null);
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.toastSuccess), Resources.GetString(Resource.String.successMessage),
                                        (isClick) => HandleClicked(isClick), false);
                            }
                            else if (t1.Result == "failed" || t1.Result == "retry")
                            {
                                CustomAndHudDialog.Shared.Dismiss(null);
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.toastSuccess), Resources.GetString(Resource.String.toastTryAgain), (isClick) => HandleClicked(isClick), false);
                            }
                            else
                            {
                                CustomAndHudDialog.Shared.Dismiss(null);
                                DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.toastSuccess), Resources.GetString(Resource.String.toastTryAgain), (isClick) => HandleClicked(isClick), false);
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

        /// <summary>
        /// Callback for the message dialogs opened after a post; it takes no action on the click.
        /// </summary>
        public void HandleClicked(bool isClick)
        {
        }

        /// <summary>
        /// Closes the screen with the reverse transition; it is also called from the header back
        /// icon.
        /// </summary>
        public override void OnBackPressed()
        {
            {
                this.Finish();

                this.OverridePendingTransition(Resource.Animation.enter_reverse, Resource.Animation.exit_reverse);
            }
        }


        /// <summary>
        /// Expanded: unlimited lines, no ellipsis, and a "collapse" description for accessibility.
        /// Collapsed: six lines with an end ellipsis. The state is recorded for ItemClick. When
        /// expanded, the container height is set to the sum of the text's and toggle's layout
        /// heights.
        /// </summary>
        public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
        {
            if (isExpanded)
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.collapse);
                mTxtDec.SetMaxLines(int.MaxValue);
                mTxtDec.Ellipsize = null;
            }
            else
            {
                mImgExpColp.ContentDescription = Resources.GetString(Resource.String.expand);
                mTxtDec.SetMaxLines(6);
                mTxtDec.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
            }
            isTextExpanded = isExpanded;

            if (isExpanded)
            {
                ((ViewGroup.MarginLayoutParams)txtDescription.LayoutParameters).Height = mTxtDec.LayoutParameters.Height + txtDescription.GetChildAt(1).LayoutParameters.Height;

            }
        }

        /// <summary>
        /// Callback for the survey success dialog; a positive click closes this question with the
        /// reverse transition.
        /// </summary>
        public void HandleSurveyClicked(bool isClick)
        {
            if (isClick)
            {
                this.Finish();
                this.OverridePendingTransition(Resource.Animation.enter_reverse, Resource.Animation.exit_reverse);
            }
        }

        /// <summary>
        /// In an unsubmitted survey, a non-empty selection is saved locally and recorded in the
        /// shared survey response list. Without a selection the question may be skipped only if
        /// AllowNextWithoutResponse is set. The last question then submits the survey or just
        /// closes; any other question opens the next one.
        /// </summary>
        void Next()
        {

            if (DialoguelistItems.ParentQuestionnaireId > 0 && !SurveyUtility.CheckIfSurveyAnswered())
            {
                if (selectedRows.Count > 0)
                {
                    foreach (string itemId in selectedRows)
                    {
                        SQLClient.getInstance().IsSelectedMultipleNotificationOption(NotificationId, Int32.Parse(itemId), 1);
                    }
                    foreach (string itemId in deletedRows)
                    {
                        SQLClient.getInstance().IsSelectedMultipleNotificationOption(NotificationId, Int32.Parse(itemId), 0);
                    }

                    SQLClient.getInstance().IsTextAnswerNotification(NotificationId, "Answered");

                    List<int> selectedIdList = new List<int>();

                    foreach (string itemId in selectedRows)
                    {
                        selectedIdList.Add(Convert.ToInt32(itemId));
                    }
                    // Removing before adding keeps one entry per notification, so revisiting a
                    // question replaces its earlier answer.
                    DialogActivity.surveyResponseList.questionnaireResponse.RemoveAll(x => x.NotificationId == NotificationId);
                    DialogActivity.surveyResponseList.questionnaireResponse.Add(new SurveyDialogueModel(NotificationId, selectedIdList, string.Empty));
                }
                else if (!SurveyUtility.AllowNextWithoutResponse)
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.toastNoOptionSelected), ToastLength.Short).Show();
                    return;
                }
            }
            
            if (isLastItem)
            {
                // A survey already submitted under the respond-once rule just closes instead of
                // posting again.
                if (DialoguelistItems.IsRespondOnlyOnce && SurveyUtility.CheckIfSurveyAnswered())
                {
                    this.Finish();
                    this.OverridePendingTransition(Resource.Animation.enter_reverse, Resource.Animation.exit_reverse);
                }
                else
                {
                    ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                    NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                    if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                    {
                        // The parent questionnaire id is stamped on the shared response list
                        // before it is posted.
                        DialogActivity.surveyResponseList.questionnaireId = DialoguelistItems.ParentQuestionnaireId;

                        CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.loading), -1, CustomAndHudDialog.MaskType.Black, null, null, true, null, null, null);
                        System.Threading.Tasks.Task.Run(async () =>
                        {
                            var resp = await APIClient.getInstance().PostSurveyResponse(AuthToken, DialogActivity.surveyResponseList);
                            RunOnUiThread(() =>
                            {
                                // On success: the survey dialog closes the screen when dismissed,
                                // the parent questionnaire is marked answered, and, if
                                // gamification is on, points are saved for answering (count 1) and
                                // for correct answers (CorrectQuestionCount). A reward toast
                                // appears when a threshold is reached.
                                if (resp != null && resp.ErrorOccured== false)
                                {
                                    DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.toastSuccess), Resources.GetString(Resource.String.successMessage),
                                 (isClick) => HandleSurveyClicked(isClick), true);

                                    SQLClient.getInstance().IsTextAnswerNotification(DialoguelistItems.ParentQuestionnaireId, "Answered");

                                    //Gamification
                                    if (EventApp.Core.Gamification.GamificationClass.Instance.GetIfGamificationEnabled(GlobleEventId))
                                    {
                                        EventApp.Core.Gamification.GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.AnswerSurvey, GlobleEventId, Convert.ToString(DialoguelistItems.ParentQuestionnaireId), true, 1);

                                        EventApp.Core.Gamification.GamificationClass.Instance.SavePointsToDB((int)Core.Model.GamificationRule.QuizCompetition, GlobleEventId, Convert.ToString(DialoguelistItems.ParentQuestionnaireId), true, resp.CorrectQuestionCount);

                                        if (EventApp.Core.Gamification.GamificationClass.Instance.IsAThresHoldAchieved(GlobleEventId))
                                        {
                                            CustomToastMessageRewards.DisplayRewardsToast(this);
                                        }
                                    }

                                    #region userstateAPI calls
                                    // A state manager is built for each submission from the local
                                    // user-state DB, the state base URL and a client id, then
                                    // posts the state entity for this token and event.
                                    StateManagerParams stateManagerParams = new StateManagerParams(new UserStateLocalDB(),
                                        APIClient.UserStateBaseUrl,
                                        "YOUR_USER_STATE_CLIENT_ID");

                                    UserStateManagement.Standard.Interfaces.IUserStateManagement stateManager = new StateManager(stateManagerParams);
                                    stateManager.PostStateEntityToServer(AuthToken, GlobleEventId);
                                    #endregion

                                }
                                else if (resp == null || resp.ErrorOccured == true)
                                {
                                    CustomAndHudDialog.Shared.Dismiss(null);
                                    DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.toastSuccess), Resources.GetString(Resource.String.toastTryAgain), (isClick) => HandleClicked(isClick), false);
                                }
                                else
                                {
                                    CustomAndHudDialog.Shared.Dismiss(null);
                                    DialogHelper.ShowSuccessMsg(this, Resources.GetString(Resource.String.toastSuccess), Resources.GetString(Resource.String.toastTryAgain), (isClick) => HandleClicked(isClick), false);
                                }
                                // Dismisses the loading overlay on every branch, including the
                                // success branch, which doesn't dismiss it itself.
                                CustomAndHudDialog.Shared.Dismiss(null);
                            });
                        });
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.networkConnection), ToastLength.Short).Show();
                    }
                }
            }
            else
            {
                // The next question is found by IndentityId, and DialogueFactory chooses the
                // activity for its notification type. This screen then finishes, so only one
                // survey question stays on the back stack.
                EventApp.Models.Dialogue itemDialog = SurveyUtility.GetNextIdentityDialog(DialoguelistItems.IndentityId);
                Intent intent = new EventApp.HelperClasses.DialogueFactory(this).GetDialogActivityIntent(itemDialog.NotificationType, itemDialog.NotificationId.ToString());
                StartActivity(intent);
                this.OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_left);
                this.Finish();
            }
        }

        void Previous()
        {
            // Same as the forward step, in the other direction and with the reverse transition; no
            // answer is saved when going back.
            EventApp.Models.Dialogue itemDialog = SurveyUtility.GetPreviousIdentityDIalog(DialoguelistItems.IndentityId);
            Intent intent = new EventApp.HelperClasses.DialogueFactory(this).GetDialogActivityIntent(itemDialog.NotificationType, itemDialog.NotificationId.ToString());
            StartActivity(intent);
            this.OverridePendingTransition(Resource.Animation.enter_reverse, Resource.Animation.exit_reverse);
            this.Finish();
        }

        /// <summary>
        /// Reached only in survey mode: the done/next button and the next arrow go forward, the
        /// back button and the back arrow go back.
        /// </summary>
        public async void OnClick(Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.SendResponce:
                    Next();
                    break;
                case Resource.Id.ViewResponce:
                    Previous();
                    break;
                case Resource.Id.mBtnNextArrow:
                    Next();
                    break;
                case Resource.Id.mBtnBackArrow:
                    Previous();
                    break;
            }
        }

        /// <summary>
        /// Wraps the base context so that every resource lookup in this activity sees the capped
        /// font scale.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            base.AttachBaseContext(useCustomConfig(@base));
        }

        /// <summary>
        /// Tablets are capped at Util.TabFontScaleFactor and phones at
        /// Util.MobileThresholdScaleFactor. The fresh Configuration carries only FontScale, so the
        /// other settings are left as they were. Below the cap, the context is recreated from its
        /// own current configuration.
        /// </summary>
        private Context useCustomConfig(Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            bool isTablet = Util.IsTablet(context, metrics);
            if (isTablet)
            {
                if (context.Resources.Configuration.FontScale > Util.TabFontScaleFactor)
                {
                    Android.Content.Res.Configuration newConfig = new Android.Content.Res.Configuration();
                    newConfig.FontScale = Util.TabFontScaleFactor;
                    return context.CreateConfigurationContext(newConfig);
                }
            }
            else
            {
                if (context.Resources.Configuration.FontScale > Util.MobileThresholdScaleFactor)
                {
                    Android.Content.Res.Configuration newConfig = new Android.Content.Res.Configuration();
                    newConfig.FontScale = Util.MobileThresholdScaleFactor;
                    return context.CreateConfigurationContext(newConfig);
                }
            }
            return context.CreateConfigurationContext(context.Resources.Configuration);
        }
    }
}
