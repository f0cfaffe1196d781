/*
 * Shows the event's activity feed as a list of posts with a bottom row for starting a new post,
 * building its whole visual tree in code rather than from the XAML. Posts come from IFeedClient on
 * background threads. Each is turned into an ActivityFeedViewModel on the main thread, keeping
 * only posts whose participant is in the local chat store and that are approved or belong to the
 * current user. OnAppearing does the first load and then calls SetUI. Pull-to-refresh goes to
 * ActivityListRefresh, and reaching the last row goes to LoadItems. PostPage reports posting
 * progress through MessagingCenter, and the isLoading and isPosting flags keep paging and
 * reloading from overlapping with a rebuild or a post in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using FFImageLoading.Transformations;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.ViewModels;
using RenleDex.Forms.Models;
using RenleDex.Forms.Controls;
using RenleDex.Forms.PageModels;
using Plugin.Connectivity;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace RenleDex.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityFeedPage : TemplatedBasePage
    {
        /// <summary>
        /// Looks like a text field but is a label. Tapping it opens PostPage when the profile has a
        /// first and last name, and opens the profile page otherwise.
        /// </summary>
        TextLabel inputBox;
        /// <summary>
        /// Shown instead of the list when a load or refresh returns zero visible posts.
        /// </summary>
        TextLabel noFeedTxt;

        TextLabel setUpProfileTxt;
        /// <summary>
        /// Takes the place of the whole input row when the user's first or last name is blank.
        /// Tapping it opens the profile page.
        /// </summary>
        UnderlineLabel clickToProfileTxt;
        StackLayout profileLayout;

        /// <summary>
        /// Bottom row of the page. It holds the avatar, inputBox and sendFrame, or only
        /// clickToProfileTxt when the profile is incomplete.
        /// </summary>
        Grid inputContainer;
        /// <summary>
        /// Recreated on each SetUI call, so ItemsSource and the ItemTapped handler are attached
        /// again after every rebuild in OnAppearing.
        /// </summary>
        ListView activityListView;

        /// <summary>
        /// Requested list height in device units, computed in SetUI from IDeviceInfo.GetHeight().
        /// </summary>
        int activityListHeight;

        FontAwesomeLabel send;
        /// <summary>
        /// Wraps the send icon and shares the input box's tap recognizer, so tapping it also starts
        /// a new post.
        /// </summary>
        ContentView sendFrame;

        /// <summary>
        /// Raw posts from the first-load path in OnAppearing. A non-empty cached set is reused on
        /// later appearances instead of calling LoadPosts again.
        /// </summary>
        ObservableCollection<EventApp.Models.ActivityFeedModel> activityModelList;
        /// <summary>
        /// Items bound to activityListView. ActivityListRefresh and OnAppearing clear and rebuild
        /// it, and LoadItems appends to it. It is created in the constructor, and OnAppearing reads
        /// its Count.
        /// </summary>
        ObservableCollection<ActivityFeedViewModel> activityList;

        /// <summary>
        /// Round profile picture shown in the input row. OnAppearing sets its Source after SetUI
        /// has created it.
        /// </summary>
        CachedImage profileImg;

        /// <summary>
        /// Spinner shown while the first load runs. OnAppearing stops and hides it once the list is
        /// bound.
        /// </summary>
        ActivityIndicator activityIndicator;
        /// <summary>
        /// True while a batch of view models is being built. The ItemAppearing handler checks it so
        /// no second LoadItems starts during a rebuild or append.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// True from StartPosting until OnPostSubmitCompleted. While it is set, OnAppearing does
        /// not reload an empty feed.
        /// </summary>
        bool isPosting;

        /// <summary>
        /// Offline notice, toggled by the connectivity handler registered in OnAppearing.
        /// </summary>
        TextLabel statusLine;
        /// <summary>
        /// Box with the "posting" text and progress bar. On iOS its visibility is set in code; on
        /// Android it is bound to the page model's IsPosting.
        /// </summary>
        ContentView postingStatus;
        ProgressBar postingBar;
        int counter = 0;
        DateTime dt;

        /// <summary>
        /// Read once here and reused for the analytics calls when the feed loads and when a post is
        /// opened.
        /// </summary>
        string authToken;
        /// <summary>
        /// Bottom padding used for the Android layout, chosen in SetUI from whether the device has
        /// soft keys.
        /// </summary>
        Thickness droidThickness;
        public ActivityFeedPage()
        {
            // Wires the page to its model, messages and services. The visual tree is not built
            // here: SetUI does that from OnAppearing.
            InitializeComponent();
            try
            {
                dt = DateTime.Now;
                // Loading text shown in the XAML status label until SetUI replaces Content.
                statusMessageLabel.Text = DependencyService.Get<ITranslationManager>().GetText("FeedLoading");
                statusMessageLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                this.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");

                // These bindings resolve against the BindingContext page model, which OnAppearing
                // may assign on Android.
                this.SetBinding(Page.TitleProperty, "Title");
                this.SetBinding(TemplatedBasePage.RightButtonProperty, "RightButton");

                // Participants are loaded on a thread-pool thread so the constructor does not
                // block. OnAppearing builds the feed only once IDeviceInfo reports participants as
                // loaded.
                Task.Factory.StartNew(() =>
                {
                    DependencyService.Get<IFeedClient>().LoadParticipants();
                });

                // When participants finish loading, OnAppearing runs again on the main thread, so
                // the feed that was skipped for lack of participants is built then.
                MessagingCenter.Subscribe<ChatStartMessage>(this, "ParticipantsLoaded", (message) => {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OnAppearing();
                    });
                });

                // PostPage sends this as it begins submitting. StartPosting then shows the
                // progress indicator on the main thread.
                MessagingCenter.Subscribe<PostPage>(this, "StartPosting", (sender) => {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        StartPosting();
                    });
                });

                // PostPage sends the submit result here. A null or unsuccessful response leads to
                // the error alert in OnPostSubmitCompleted.
                MessagingCenter.Subscribe<PostPage, BaseResponseModel>(this, "SubmitPostCompleted", (sender, response) => {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OnPostSubmitCompleted(response);
                    });
                });

                authToken = DependencyService.Get<IUserSettingsManager>().GetMyAuthToken();
                DependencyService.Get<IAnalyticsClient>().TrackActivityFeedLoading(authToken, DependencyService.Get<IUserSettingsManager>().GetEventId());

                // These collections must exist before OnAppearing reads activityList.Count.
                activityList = new ObservableCollection<ActivityFeedViewModel>();
                activityModelList = new ObservableCollection<EventApp.Models.ActivityFeedModel>();
                isPosting = false;

            }
            catch (Exception ex)
            {
                Debug.WriteLine("Activity feed page "+ex.Message);
            }
            finally
            {
                // Runs whether or not setup succeeded, so the progress dialog opened before
                // navigation is always closed.
                DependencyService.Get<IShowProgressDialog>().dissmissDialog();

            }
        }

        /// <summary>
        /// Shows posting progress for a post being submitted. It sets the posting flags, resets the
        /// bar to 0.1, reveals the status box, scrolls the list to its first item, then animates
        /// the bar toward a random point below full. OnPostSubmitCompleted later drives the bar to
        /// 1.
        /// </summary>
        async void StartPosting()
        {
            try
            {
                isPosting = true;
                // The posting state is also kept on the shared IDeviceInfo service, where code
                // outside this page can read it.
                DependencyService.Get<IDeviceInfo>().ActivityFeedPostingStatus = true;
                postingBar.Progress = 0.1;
                // iOS toggles the status box directly. On Android the box's IsVisible is bound to
                // IsPosting on ActivityFeedPageModel, so the flag is set on the model instead.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    postingStatus.IsVisible = true;
                }
                else if (this.BindingContext != null)
                {
                    var contextIsPost = this.BindingContext as ActivityFeedPageModel;
                    if (contextIsPost != null)
                        contextIsPost.IsPosting = true;
                }

                // Scrolls to the top so the status box above the list and the first posts are in
                // view. The guard avoids indexing an empty list.
                if (activityList != null && activityList.Count > 0)
                {
                    activityListView.ScrollTo(activityList[0], ScrollToPosition.Start, false);
                }

                // Next(60, 90) returns 60 to 89, so the target is 0.60 to 0.89. For example, 75
                // gives 0.75, reached linearly over six seconds, leaving the rest for completion.
                double progress = new Random().Next(60, 90) / 100.00;
                await postingBar.ProgressTo(progress, 6000, Easing.Linear);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Ends the posting state started by StartPosting. On success it reloads the whole feed and
        /// scrolls to the top; otherwise it shows a retry alert. In both cases it completes the
        /// bar, hides the status box, and makes an accessibility announcement.
        /// </summary>
        async void OnPostSubmitCompleted(BaseResponseModel response)
        {
            try
            {
                isPosting = false;
                DependencyService.Get<IDeviceInfo>().ActivityFeedPostingStatus = false;
                if (response != null && response.Success)
                {
                    // ActivityListRefresh is async void and returns at its first await. The scroll
                    // below therefore acts on the items present at that moment.
                    ActivityListRefresh();
                    if (activityList != null && activityList.Count > 0 && activityListView != null)
                        activityListView.ScrollTo(activityList[0], ScrollToPosition.Start, false);
                }
                else
                {
                    await PopUpHelper.DisplayCustomAlert(this, "", "Error in posting, please retry.", DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
                }

                // Fills the bar from wherever StartPosting's animation reached to 1 over half a
                // second before the status box is hidden.
                if (postingBar != null)
                    await postingBar.ProgressTo(1, 500, Easing.Linear);

                // Mirrors StartPosting: direct visibility on iOS, the bound IsPosting flag on
                // Android.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    postingStatus.IsVisible = false;
                }

                else if (this.BindingContext != null)
                {
                    var contextIsPost = this.BindingContext as ActivityFeedPageModel;
                    if (contextIsPost != null)
                        contextIsPost.IsPosting = false;
                }
                // Announced for screen readers after both the success and the failure path, as
                // long as nothing above threw.
                DependencyService.Get<IAccessibilityAnnouncement>().Announce
                    (DependencyService.Get<ITranslationManager>().GetText("feedposted_event"));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds every control of the page and assigns Content. Offline, Content is only an
        /// "internet required" label, but the fields are still set so later code can reference
        /// them. OnAppearing calls it after the list is filled, and the connectivity handler calls
        /// it when statusLine is still null. Each call creates fresh controls, so references held
        /// from an earlier call go stale.
        /// </summary>
        void SetUI()
        {
            try
            {
                // One recognizer shared by inputBox and sendFrame, so both open the same new-post
                // flow.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += async (s, e) => {
                    var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                    // A new post needs both a first and a last name that are not blank. Otherwise
                    // the user is sent to the profile page first.
                    if (myInfo != null && !string.IsNullOrWhiteSpace(myInfo.FirstName) && !string.IsNullOrWhiteSpace(myInfo.LastName))
                    {
                        var postPage = new PostPage();
                        // Attach is true for a new post, whereas the edit flow passes Attach false
                        // and prefilled EditText. OverrideRightButton is -1 here as in every
                        // PostPage the feed opens.
                        postPage.BindingContext = new PostPageModel()
                        {
                            Title = DependencyService.Get<ITranslationManager>().GetText("NewPost"),
                            OverrideBackButton = true,
                            OverrideRightButton = -1,
                            Attach = true,
                            SubmitButton = DependencyService.Get<ITranslationManager>().GetText("postSubmit").ToUpper()
                        };
						await Navigation.PushAsync(postPage);                    
                    }
                    else
                    {
                        DependencyService.Get<IShowProfileHelper>().OpenProfilePage(this);
                    }
                };

                // Hidden until a load finds no visible posts. The 250 bottom margin lifts the text
                // above the page centre.
                noFeedTxt = new TextLabel()
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    XAlign = TextAlignment.Center,
                    YAlign = TextAlignment.Center,
                    IsVisible = false,
                    Margin = new Thickness(0, 0, 0, 250),
                    Text = DependencyService.Get<ITranslationManager>().GetText("NoActivityFeed"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    labelTYpe = "noactivityfeed"
                };
                noFeedTxt.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");
                noFeedTxt.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");

                setUpProfileTxt = new TextLabel
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    XAlign = TextAlignment.Center,
                    YAlign = TextAlignment.Center,
                    Text = DependencyService.Get<ITranslationManager>().GetText("SetupProfile"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    labelTYpe = "setupprofile"
                };
                setUpProfileTxt.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
                setUpProfileTxt.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");


                // Uses the label's own tap recognizer below. It is added to the input row only in
                // the incomplete-profile branch.
                clickToProfileTxt = new UnderlineLabel
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    XAlign = TextAlignment.Center,
                    YAlign = TextAlignment.Center,
                    Text = DependencyService.Get<ITranslationManager>().GetText("FeedCreateProfile"),
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                clickToProfileTxt.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");

                profileLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0, 250, 0, 0),
                    IsVisible = false,
                    Children = { setUpProfileTxt}
                };

                profileLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

                var grTap = new TapGestureRecognizer();
                grTap.Tapped += (s, e) =>  {
					DependencyService.Get<IShowProfileHelper>().OpenProfilePage(this);
				};
				clickToProfileTxt.GestureRecognizers.Add(grTap);

                // A fixed 35-unit-high label that acts as a placeholder. It never takes text
                // input; a tap navigates to PostPage.
                inputBox = new TextLabel()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = DependencyService.Get<ITranslationManager>().GetText("PlaceHolderText"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    HeightRequest = 35,
                    labelTYpe = "placeholdertextbottom"
                };

                // Small iOS devices switch the placeholder to the platform's smaller list detail
                // text style.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (DependencyService.Get<IDeviceInfo>().isSmallDevice())
                    {
                        inputBox.Style = Device.Styles.ListItemDetailTextStyle;
                    }
                }
                
                inputBox.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
                inputBox.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                
                inputBox.GestureRecognizers.Add(tapGestureRecognizer);

                // Icon glyph rendered by the FontAwesome label. Its BindingContext points at
                // inputBox rather than the page model.
                send = new FontAwesomeLabel
                {                  
                    Text = "\uf03e",
                    FontSize = 37,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 45,
                    BindingContext = inputBox,
                };
                send.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");

                sendFrame = new ContentView()
                {
                    Content = send,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(5),
                    BackgroundColor = Color.White,
                };
                sendFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

                // The starting value is overwritten by StartPosting, which sets 0.1 before the box
                // becomes visible.
                postingBar = new ProgressBar() { Progress = 0.8 };
                var txt = new TextLabel() { Text = DependencyService.Get<ITranslationManager>().GetText("postingTxt"), labelTYpe = "postingaf"};
                txt.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                postingStatus = new ContentView
                {
                    Content = new StackLayout
                    {
                        Children =  {txt, postingBar }
                    },
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    BackgroundColor = Color.White,
                    IsVisible = false
                };
                postingStatus.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                // Android shows or hides the posting box through the IsPosting binding instead of
                // the code paths in StartPosting and OnPostSubmitCompleted.
                if (Device.RuntimePlatform == Device.Android)
                {
                    postingStatus.SetBinding(ContentView.IsVisibleProperty, "IsPosting");
                }
                sendFrame.GestureRecognizers.Add(tapGestureRecognizer);
                // Android asks for 85% of the device height, for example 800 becomes 680 after the
                // int cast. iOS asks for the full height and uses StartAndExpand.
                if (Device.RuntimePlatform == Device.Android)
                {
                    activityListHeight = (int)(DependencyService.Get<IDeviceInfo>().GetHeight() * 0.85);
                    // Element recycling reuses ActivityFeedCell instances as rows scroll.
                    // Pull-to-refresh invokes ActivityListRefresh through the command.
                    activityListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        HasUnevenRows = true,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        IsPullToRefreshEnabled = true,
                        RefreshCommand = new Command(ActivityListRefresh),
                        HeightRequest = activityListHeight,
                        Margin = new Thickness(0, 5, 0, 0),
                        SeparatorVisibility = SeparatorVisibility.None,
                        ItemTemplate = new DataTemplate(typeof(ActivityFeedCell))

                    };
                }
                else
                {
                    activityListHeight = DependencyService.Get<IDeviceInfo>().GetHeight();
                    activityListView = new ListView(ListViewCachingStrategy.RecycleElement)
                    {
                        HasUnevenRows = true,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HeightRequest = activityListHeight,
                        IsPullToRefreshEnabled = true,
                        RefreshCommand = new Command(ActivityListRefresh),
                        SeparatorVisibility = SeparatorVisibility.None,
                        ItemTemplate = new DataTemplate(typeof(ActivityFeedCell))
                    };


                    // On iOS the list itself is also exposed as an element in the accessibility
                    // tree.
                    activityListView.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                    activityListView.SetValue(AutomationProperties.NameProperty,"");
                }
                activityListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");
                // Infinite scroll: when the last row appears, LoadItems appends the next batch.
                // Nothing happens while a batch is being built or a pull-to-refresh is running.
                activityListView.ItemAppearing += (object sender, ItemVisibilityEventArgs e) =>
                {
                    // The Count check also keeps the index below from becoming -1 on an empty
                    // list.
                    if (isLoading || activityList.Count == 0)
                        return;
                    if (e.Item == activityList[activityList.Count - 1] && !activityListView.IsRefreshing)
                    {
                        LoadItems();

                    }
                };


                statusLine = new TextLabel() { Text = DependencyService.Get<ITranslationManager>().GetText("NoInternet"), IsVisible = false, labelTYpe = "nointernet"};
                statusLine.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                statusLine.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                var leftStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                     Margin = new Thickness(3),
                };
                leftStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                // Round badge showing the user's initials. It shares a grid cell with profileImg
                // and is hidden when an icon URL exists, so the image shows instead.
                var profileContainer = new Button()
                {
                    TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
                    BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
                    FontSize = 17,
                    WidthRequest = 45,
                    HeightRequest = 40,
                    CornerRadius = 22
                };

                // Android uses a larger corner radius for the same 45 by 40 button.
                if (Device.RuntimePlatform == Device.Android)
                {
                    profileContainer.CornerRadius = 30;
                }

                var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                   // Initials are set only when both names are non-empty. Without them the whole
                   // avatar stack is hidden further down anyway.
                   if (myInfo != null && myInfo.FirstName != null && !string.IsNullOrEmpty(myInfo.FirstName) && myInfo.LastName != null && !string.IsNullOrEmpty(myInfo.LastName))
                   {
                        profileContainer.Text = FeedHelper.GetParticipantNameInitials(null, null, myInfo);
                    if(myInfo.IconUrl != null && !string.IsNullOrEmpty(myInfo.IconUrl))
                    {
                        profileContainer.IsVisible = false;
                    }
                    else
                    {
                        profileContainer.IsVisible = true;
                    }
                }               


                // The circle transformation crops the picture to a round avatar. The Source is set
                // by OnAppearing after this method returns.
                profileImg = new CachedImage()
                {
                    WidthRequest = 41,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Transformations = new List<ITransformation>() { new CircleTransformation() }
                };

                // Both children sit in the single cell of this grid, and the button, added last,
                // is drawn over the image.
                var profileImageGR = new Grid()
                {
                    WidthRequest = 45,
                    HeightRequest = 40,
                    Children =
                    {
                        profileImg,
                        profileContainer
                    }
                };

                leftStack.Children.Add(profileImageGR);
                // Three columns: a 50-unit avatar column, the star-sized input column, and a
                // 50-unit send column, all in one 50-unit row.
                inputContainer = new Grid()
                {
                   
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition() { Width = 50 },
                        new ColumnDefinition() { Width = GridLength.Star },
                        new ColumnDefinition() { Width = 50 }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition() { Height = 50 }
                    },
                    Padding = new Thickness(0, 3, 5, 3),
                    RowSpacing = 0
                };
                inputContainer.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                inputContainer.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);

                var myInfoCheck = DependencyService.Get<IDBManager>().GetMyInfo();
                // A complete profile gets avatar, input and send in columns 0 to 2. Otherwise the
                // row is rebuilt around clickToProfileTxt alone, and the accessibility name
                // changes to match.
                if (myInfoCheck != null && !string.IsNullOrWhiteSpace(myInfoCheck.FirstName) && !string.IsNullOrWhiteSpace(myInfoCheck.LastName))
                {
                    inputBox.Text = DependencyService.Get<ITranslationManager>().GetText("PlaceHolderText");
                    inputContainer.Children.Add(leftStack, 0, 0);
                    inputContainer.Children.Add(inputBox, 1, 0);
                    inputContainer.Children.Add(sendFrame, 2, 0);
                    inputContainer.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("PlaceHolderText"));
                }
                else
                {
                    // Replaces the three columns with one star column so the profile prompt spans
                    // the full width.
                    inputContainer.ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition()
                        {
                            Width = GridLength.Star
                        },
                    };

                    inputContainer.Children.Add(clickToProfileTxt, 0, 0);
                    clickToProfileTxt.IsVisible = true;
                    inputBox.IsVisible = false;
                    leftStack.IsVisible = false;
                    sendFrame.IsVisible = false;
                    inputContainer.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("FeedCreateProfile"));
                }

                // One-unit grey line between the list and the input row.
                var separatorLine = new BoxView()
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    BackgroundColor =Color.Gray,                    
                    Margin = new Thickness(0)
                };

                activityIndicator = new ActivityIndicator()
                {
                    IsVisible = true,
                    IsRunning = true,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "TextPrimaryColor");
                droidThickness = new Thickness(0, 0, 0, 0);
                // Android devices with on-screen soft keys get 45 units of bottom padding so the
                // input row is not hidden behind them.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (DependencyService.Get<ICheckSoftKeys>().HasSoftKeys())
                    {
                        droidThickness = new Thickness(0, 0, 0, 45);
                    }
                    else
                    {
                        droidThickness = new Thickness(0, 0, 0, 0);                       
                    }
                }

				// With no connection the feed layout is not shown at all, only a centered
				// "internet required" label.
				if (!CrossConnectivity.Current.IsConnected)
                {
                    var grid = new Grid();
                    var notConnectedLabel = new Label();
                    notConnectedLabel.Text = DependencyService.Get<ITranslationManager>().GetText("InternetRequiredLoad");
                    notConnectedLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    notConnectedLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                    grid.Children.Add(notConnectedLabel);
                    Content = grid;

				}
				else
				{ 
                    // Top to bottom: empty notice, spinner, offline line, posting box, list,
                    // separator, input row.
                    Content = new StackLayout
                    {
                        VerticalOptions = (Device.RuntimePlatform == Device.iOS) ? LayoutOptions.EndAndExpand : LayoutOptions.End,
                        Padding = Device.OnPlatform(new Thickness(0, 6, 0, 6 ), droidThickness, new Thickness(0)) ,
                        Spacing = 0,
                        Children = { noFeedTxt, activityIndicator,statusLine, postingStatus, activityListView, separatorLine, inputContainer }
                    };
					Content.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");
				}

            }
            catch(Exception ex)
            {
               
            }
        }

        /// <summary>
        /// Appends the next page of posts when the list's last row appears. It shows a footer
        /// spinner, calls LoadPosts(false) on a background thread, then adds on the main thread
        /// each visible post not already present. isLoading stays true until the batch is added or
        /// the call returns null.
        /// </summary>
        void LoadItems()
        {
            try
            {
                isLoading = true;
                // The footer spinner is visible only while the batch loads; it is removed when the
                // batch finishes or on a null response.
                var footerIndicator = new ActivityIndicator
                {
                    IsRunning = isLoading,
                    IsVisible = isLoading,
                };
                footerIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "TextPrimaryColor");
                activityListView.Footer = new ContentView
                {
                    Content = footerIndicator
                };

                ObservableCollection<EventApp.Models.ActivityFeedModel> activityModelList = new ObservableCollection<EventApp.Models.ActivityFeedModel>();
                Task.Factory.StartNew(() =>
                {
                    // Called with false here, whereas the refresh and first-load paths pass true.
                    var response = DependencyService.Get<IFeedClient>().LoadPosts(false);
                    var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                    // On a null response the flag and footer are reset, so scrolling to the end
                    // again can retry.
                    if (response == null)
                    {
                        isLoading = false;
                        Device.BeginInvokeOnMainThread(() => activityListView.Footer = null);
                        return;
                    }

                    // activityList is the ListView's ItemsSource, so it is changed only on the
                    // main thread.
                    Device.BeginInvokeOnMainThread(() => {
                        foreach (var item in response)
                        {
                            // On iOS, image posts need a height: it is fetched when the model has
                            // none, then doubled on tablets. For example, 150 becomes 300.
                            if(Device.RuntimePlatform == Device.iOS && !string.IsNullOrEmpty(item.SmallImageUrl))
                            {
                                if(item.Height == 0)
                                {
                                    item.Height = DependencyService.Get<IDeviceInfo>().GetPostImageHeight(item.SmallImageUrl);
                                }

                                if(Device.Idiom == TargetIdiom.Tablet)
                                {
                                    item.Height = item.Height*2;
                                }
                            }
                            // Posts whose author is not in the local chat store are skipped, since
                            // name, title and image come from that participant.
                            var participant = DependencyService.Get<IChatSQLClient>().GetParticipant(item.ParticipantId);

                            // Unapproved posts are shown only to their author. Reading
                            // myInfo.participantId requires myInfo to be non-null.
                            if (participant != null)
                                if (item.IsApproved || item.ParticipantId == myInfo.participantId)
                                {
                                    // Pages can overlap with what is already shown, so posts are
                                    // matched by FirebaseId and only new ones are added.
                                    if (!this.activityList.Any(x => x.FirebaseId == item.FirebaseId))
                                    {
                                        this.activityList.Add(new ActivityFeedViewModel()
                                        {                                          
                                            ParticipantName = FeedHelper.GetParticipantName(participant, item, myInfo),
                                            ParticipantTitleAndCompany = FeedHelper.GetTitleAndCompany(participant),
                                            ParticipantImage = FeedHelper.GetProfileImage(participant, item, myInfo),
                                            ParticipantId = item.ParticipantId,
                                            PostText = item.Comment,
                                            IsPostApproved = item.IsApproved,
                                            LikesCount = FeedHelper.GetLikesCount(item, myInfo),
                                            CommentsCount = FeedHelper.GetCommentsCount(item, myInfo),
                                            IsPostWithImage = FeedHelper.IsPostWithImage(item.ActivityFeedPostTypeId),
                                            IsMyPost = (item.ParticipantId == myInfo.participantId),
                                            TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(item.CreatedOn.ToLocalTime()),
                                            PostImage = item.SmallImageUrl,
                                            LikeColor = FeedHelper.GetLikeColor(item, myInfo),
                                            LikeFont = FeedHelper.GetLikeFont(item, myInfo),
                                            IsLiked = FeedHelper.GetIsLiked(item, myInfo),
                                            Comments = item.ActivityFeedCommentsDtos,
                                            CommentList = FeedHelper.GetCommentVM(item, myInfo),
                                            LikeList = FeedHelper.GetLikesVM(item, myInfo),
                                            LargeImage = item.ImageUrl,
                                            FirebaseId = item.FirebaseId,
                                            ImageRotationOrientation = item.ImageRotationOrientation,
                                            PostImageHeight = item.Height,
                                            HasNoParticipantImage = FeedHelper.GetProfileImage(participant, item, myInfo).Equals("No_Profile.png") ? true : false,
                                            ParticipantInitials = FeedHelper.GetParticipantNameInitials(participant, item, myInfo)
                                        });
                                    }
                                }
                        }
                        // Cleared inside the main-thread block, after the whole batch is added, so
                        // ItemAppearing can page again.
                        isLoading = false;
                        activityListView.Footer = null;
                    });
                });

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Reloads the feed from scratch. It reloads participants and calls LoadPosts(true) off the
        /// UI thread, then clears activityList, shows either the empty notice or the list, and
        /// rebuilds the view models with the same filter as the other loaders. Finally it stops the
        /// refresh spinner and updates the new-interactions bubble. The pull-to-refresh command and
        /// OnPostSubmitCompleted call it.
        /// </summary>
        public async void ActivityListRefresh()
        {
            try
            {
                // IsRefreshing shows the refresh spinner and also stops the ItemAppearing handler
                // from paging during the reload.
                activityListView.IsRefreshing = true;
                ObservableCollection<EventApp.Models.ActivityFeedModel> activityModelList = new ObservableCollection<EventApp.Models.ActivityFeedModel>();
                // Participants are reloaded before posts so the GetParticipant lookups below can
                // find newly joined authors. After the await, the method continues on the caller's
                // context.
                await Task.Run(() => {
                    DependencyService.Get<IFeedClient>().LoadParticipants();
                    activityModelList = DependencyService.Get<IFeedClient>().LoadPosts(true);
                });
                // On a null result the spinner stops and the existing items stay, because Clear
                // has not run yet.
                if (activityModelList == null) {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        activityListView.IsRefreshing = false;
                    });
                    return;
                }
                
                var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();

                // The list is emptied before the rebuild, so unlike LoadItems no FirebaseId check
                // is needed.
                activityList.Clear();

                // For example, an empty result shows noFeedTxt and hides the list. Posts that are
                // all filtered out below still leave the list visible and empty.
                if (activityModelList != null && activityModelList.Count == 0)
                {
                    noFeedTxt.IsVisible = true;
                    activityListView.IsVisible = false;
                }
				else
				{
					noFeedTxt.IsVisible = false;
					activityListView.IsVisible = true;
				}

                // Without the user's own info nothing is added, because the filter and several
                // FeedHelper calls need myInfo.
                if (activityModelList != null && myInfo != null)
                {
                    // Held true while items are added, so rows appearing during the rebuild do not
                    // start LoadItems.
                    isLoading = true;
                    foreach (var item in activityModelList)
                    {
                        if (Device.RuntimePlatform == Device.iOS && !string.IsNullOrEmpty(item.SmallImageUrl))
                        {
                            if (item.Height == 0)
                            {
                                item.Height = DependencyService.Get<IDeviceInfo>().GetPostImageHeight(item.SmallImageUrl);
                            }
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                item.Height = item.Height*2;
                            }
                        }
                        var participant = DependencyService.Get<IChatSQLClient>().GetParticipant(item.ParticipantId);

                        if (participant != null) { 
							// Same visibility rule as LoadItems: approved posts, or the current
							// user's own posts whether approved or not.
							if (item.IsApproved || item.ParticipantId == myInfo.participantId)
							{                                

								activityList.Add(new ActivityFeedViewModel()
								{                                   
									ParticipantName = FeedHelper.GetParticipantName(participant, item, myInfo),
									ParticipantTitleAndCompany = FeedHelper.GetTitleAndCompany(participant),
									ParticipantImage = FeedHelper.GetProfileImage(participant, item, myInfo),
									ParticipantId = item.ParticipantId,
									PostText = item.Comment,
									IsPostApproved = item.IsApproved,
									LikesCount = FeedHelper.GetLikesCount(item, myInfo),
									CommentsCount = FeedHelper.GetCommentsCount(item, myInfo),
									IsPostWithImage = FeedHelper.IsPostWithImage(item.ActivityFeedPostTypeId),
									IsMyPost = (item.ParticipantId == myInfo.participantId),
									TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(item.CreatedOn.ToLocalTime()),
									PostImage = item.SmallImageUrl,
									LikeColor = FeedHelper.GetLikeColor(item, myInfo),
									LikeFont = FeedHelper.GetLikeFont(item, myInfo),
									IsLiked = FeedHelper.GetIsLiked(item, myInfo),
									Comments = item.ActivityFeedCommentsDtos,
									CommentList = FeedHelper.GetCommentVM(item, myInfo),
									LikeList = FeedHelper.GetLikesVM(item, myInfo),
									LargeImage = item.ImageUrl,
									FirebaseId = item.FirebaseId,
									ImageRotationOrientation = item.ImageRotationOrientation,
									PostImageHeight = item.Height,
									HasNoParticipantImage = FeedHelper.GetProfileImage(participant, item, myInfo).Equals("No_Profile.png") ? true : false,
									ParticipantInitials =  FeedHelper.GetParticipantNameInitials(participant, item, myInfo)
								});
							}
						}
                    }
					isLoading = false;
				}
				// Stops the pull-to-refresh spinner started at the top of the method.
				Device.BeginInvokeOnMainThread(() =>
				{
					activityListView.IsRefreshing = false;
				});
  
				// Recomputes the unread bubble for the page model after the reload.
				Device.BeginInvokeOnMainThread(async () =>
                {
                    await ShowInteractionsCount(myInfo);
                });
                

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Edit or Delete action event
        /// </summary>
        async void EditGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Offers Edit and Delete for an approved post, or only Delete for an unapproved one.
            // The chosen action is matched against the same translated texts. Edit opens PostPage
            // in edit mode, with Attach false and the current post text prefilled.
            try
            {
                // The tapped view's BindingContext is the cell's ActivityFeedViewModel.
                ActivityFeedViewModel item = ((View)sender).BindingContext as ActivityFeedViewModel;
                string action;
                if (item.IsPostApproved)
                {
                    action = await PopUpHelper.DisplayCustomActionSheet(this, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"), 
                    DependencyService.Get<ITranslationManager>().GetText("Cancel"), null, DependencyService.Get<ITranslationManager>().GetText("EditPost"), DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
                }
                else
                {
                    action = await PopUpHelper.DisplayCustomActionSheet(this, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"),
                     DependencyService.Get<ITranslationManager>().GetText("Cancel"), null, DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
                }
                // The sheet returns the pressed button's text, so cases compare against the
                // translated labels. Cancel matches neither case and falls through.
                switch (action)
                {
                    case var editAction when editAction == DependencyService.Get<ITranslationManager>().GetText("EditPost"):
                        var postPage = new PostPage();
                        postPage.BindingContext = new PostPageModel()
                        {
                            Title = DependencyService.Get<ITranslationManager>().GetText("EditPost"),
                            OverrideBackButton = true,
                            OverrideRightButton = -1,
                            Attach = false,
                            EditText = item.PostText,
                            SubmitButton = DependencyService.Get<ITranslationManager>().GetText("TxtEdit").ToUpper()
                        };
                        await Navigation.PushAsync(postPage);
                        break;

                    case var deleteAction when deleteAction == DependencyService.Get<ITranslationManager>().GetText("DeletePost"):
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Input box to new post text on tap
        /// </summary>
        async void InputBox_Focused(object sender, FocusEventArgs e)
        {
            inputBox.Unfocus();

            // Builds the same PostPageModel as the tap handler in SetUI. Both paths must stay in
            // step for new posts to behave alike.
            var postPage = new PostPage();
			postPage.BindingContext = new PostPageModel() { Title = DependencyService.Get<ITranslationManager>().GetText("NewPost"), OverrideBackButton = true, OverrideRightButton = -1, Attach = true, SubmitButton = DependencyService.Get<ITranslationManager>().GetText("postSubmit").ToUpper() };
			await Navigation.PushAsync(postPage);            
        }

     


        /// <summary>
        /// Starts chat on Android, gives Android a page model when it has none, and asks chat to
        /// start if it is not initialized. It loads the feed only when the list is empty, no post
        /// is in progress, the device is online, the user's info exists, and participants are
        /// loaded. The load runs on a background thread; the list is filled and SetUI builds the
        /// controls on the main thread. It then registers a connectivity handler and, on iOS,
        /// signals an accessibility screen change.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android signals chat start on every appearance. If chat is neither
                    // initialized nor initializing, it sends a stop, approves initialization, and
                    // sends start again.
                    MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                    if (!DependencyService.Get<IChatHelper>().getIsChatInitialized() &&
                        !DependencyService.Get<IChatHelper>().getIsChatInitializing() &&
                       Device.RuntimePlatform == Device.Android )
                    {
                        MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStopMessage");
                        DependencyService.Get<IChatHelper>().setIsInitApproved(true);
                        MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                    }
                }

                if (!DependencyService.Get<IChatHelper>().getIsChatInitialized())
                {
                    // On Android an ActivityFeedPageModel is assigned only when the current
                    // context is not a BasePageModel. This gives the constructor's Title and
                    // RightButton bindings a source, with a badge counter as the right button.
                    if (Device.RuntimePlatform == Device.Android && !(this.BindingContext is BasePageModel))
                    {
                        this.BindingContext = new ActivityFeedPageModel
                        {
                            OverrideRightButton = (int)RightButtonDisplay.BadgeCounter,
                            OverrideBackButton = false,
                            Title = DependencyService.Get<ITranslationManager>().GetText("Slider_ActivityFeed")
                        };
                    }
                    MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                }

                // Reappearing with posts already shown, or while posting, keeps the current list
                // and skips the whole load.
                if (activityList.Count < 1 && !isPosting)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                        if (myInfo != null)
                        {
                            //if participants are not loaded then only wait until participants are loaded
                            if (DependencyService.Get<IDeviceInfo>().AreParticipantsLoaded())
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    // Reuses the raw posts cached from an earlier appearance when
                                    // there are any, avoiding a second LoadPosts call.
                                    if (activityModelList == null || activityModelList.Count == 0)
                                    {
                                        activityModelList = DependencyService.Get<IFeedClient>().LoadPosts(true);
                                    }

                                    // iOS retries a null result: it signals chat start and
                                    // reloads, then shows an alert and tries once more. After
                                    // three null results it gives up. Other platforms give up
                                    // after the first null.
                                    if (Device.RuntimePlatform == Device.iOS)                                    { 
                                        if (activityModelList == null)                                        {
                                            MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                                            activityModelList = DependencyService.Get<IFeedClient>().LoadPosts(true);
                                            if (activityModelList == null)                                            {
                                                PopUpHelper.DisplayCustomAlert(this, "", "Error in loading feed, please retry", DependencyService.Get<ITranslationManager>().GetText("Retry"));
                                                MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                                                activityModelList = DependencyService.Get<IFeedClient>().LoadPosts(true);

                                            }
                                            if(activityModelList == null)                                            {
                                                return;
                                            }
                                        } 
                                    }
                                    else
                                    {
                                        if(activityModelList == null) { 
                                            return;
                                        }
                                    }

                                    // The chat store connection is restored before the
                                    // GetParticipant lookups that run in the main-thread block
                                    // below.
                                    DependencyService.Get<IChatSQLClient>().RestoreConnection();

                                    // Clears and refills the bound list on the main thread with
                                    // the same filter used by refresh and paging.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                    isLoading = true;
                                    activityList?.Clear();

                                    foreach (var item in activityModelList) {
                                        if (Device.RuntimePlatform == Device.iOS && !string.IsNullOrEmpty(item.SmallImageUrl)){
                                            if (item.Height == 0)
                                            {
                                                item.Height = DependencyService.Get<IDeviceInfo>().GetPostImageHeight(item.SmallImageUrl);
                                            }
                                            if(Device.Idiom == TargetIdiom.Tablet)
                                            {
                                                item.Height = item.Height * 2;
                                            }
                                        }
                                        var participant = DependencyService.Get<IChatSQLClient>().GetParticipant(item.ParticipantId);
                                        if (participant != null)
                                        {
                                            if (item.IsApproved || item.ParticipantId == myInfo.participantId)
                                            {

                                               
                                                this.activityList.Add(new ActivityFeedViewModel()
                                                {
                                                   
                                                    ParticipantName = FeedHelper.GetParticipantName(participant, item, myInfo),
                                                    ParticipantTitleAndCompany = FeedHelper.GetTitleAndCompany(participant),
                                                    ParticipantImage = FeedHelper.GetProfileImage(participant, item, myInfo),
                                                   
                                                    ParticipantId = item.ParticipantId,
                                                    PostText = item.Comment,
                                                    IsPostApproved = item.IsApproved,
                                                    LikesCount = FeedHelper.GetLikesCount(item, myInfo),
                                                    CommentsCount = FeedHelper.GetCommentsCount(item, myInfo),
                                                    IsPostWithImage = FeedHelper.IsPostWithImage(item.ActivityFeedPostTypeId),
                                                    IsMyPost = (item.ParticipantId == myInfo.participantId),
                                                    TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(item.CreatedOn.ToLocalTime()),
                                                    PostImage = item.SmallImageUrl,
                                                    LikeColor = FeedHelper.GetLikeColor(item, myInfo),
                                                    LikeFont = FeedHelper.GetLikeFont(item, myInfo),
                                                    IsLiked = FeedHelper.GetIsLiked(item, myInfo),
                                                    Comments = item.ActivityFeedCommentsDtos,
                                                    CommentList = FeedHelper.GetCommentVM(item, myInfo),
                                                    LikeList = FeedHelper.GetLikesVM(item, myInfo),
                                                    LargeImage = item.ImageUrl,
                                                    FirebaseId = item.FirebaseId,
                                                    ImageRotationOrientation = item.ImageRotationOrientation,
                                                    PostImageHeight = item.Height,
                                                    HasNoParticipantImage = FeedHelper.GetProfileImage(participant, item, myInfo).Equals("No_Profile.png") ? true : false,
                                                    ParticipantInitials = FeedHelper.GetParticipantNameInitials(participant, item, myInfo)
                                                });
                                            }
                                        }
                                    }
                                    isLoading = false;
                                    });
                                    // Posted after the list-building block, so SetUI builds the
                                    // controls and binds them to an already filled list.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        try
                                        {
                                            // SetUI recreates every control, so the spinner, list
                                            // view and empty notice used below are the new
                                            // instances.
                                            SetUI();
                                            // Falls back to the bundled "No_Profile.png" when the
                                            // user has no icon URL.
                                            profileImg.Source = string.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl;
                                            if (activityList.Count == 0)
                                            {
                                                noFeedTxt.IsVisible = true;
                                                activityListView.IsVisible = false;
                                            }
                            else                                            {
                                                noFeedTxt.IsVisible = false;
                                                activityListView.IsVisible = true;


                                            }
                                            



                                            // The new list view gets the shared collection and the
                                            // tap handler. Later changes to activityList reach the
                                            // screen through ObservableCollection notifications.
                                            activityListView.ItemsSource = activityList;
                                            activityListView.ItemTapped += ActivityListView_ItemSelected;
                                            this.activityIndicator.IsRunning = false;
                                            this.activityIndicator.IsVisible = false;

                                        }
                                        catch (Exception ex)
                                        {

                                        }
                                    });
                                });
                            }

                            //this thread only  for showing the feed interactions count 
                            Task.Run(async () =>
                            {
                                await ShowInteractionsCount(myInfo);
                            }); 
                        }
                    }
                    else
                    {
                        // Offline with nothing loaded: only the XAML status label's text changes.
                        statusMessageLabel.Text = DependencyService.Get<ITranslationManager>().GetText("InternetRequiredLoad");
                    }

                    // Reacts to connection changes. When offline it shows the notice and turns off
                    // pull-to-refresh, and when the feed is empty it also hides the empty notice
                    // and the input row. Back online, pull-to-refresh is turned on again.
                    CrossConnectivity.Current.ConnectivityChanged += (sender, args) => {
                        try
                        {
                            // statusLine is null only when SetUI has never run on this page, so
                            // the controls are built before being touched.
                            if (statusLine == null)
                            {
                                // recall the setup
                                SetUI();
                            }
                            statusLine.IsVisible = !args.IsConnected;

                            if (args.IsConnected)
                            {
                                // we are back online
                                activityListView.IsPullToRefreshEnabled = true;
                            }
                            else
                            {
                                // we are offline
                                statusLine.Text = DependencyService.Get<ITranslationManager>().GetText("NoInternet");
                                activityListView.IsPullToRefreshEnabled = false;

                                // With nothing loaded, the empty-feed text and the input row are
                                // hidden while offline.
                                if (activityList.Count == 0)
                                {
                                    noFeedTxt.IsVisible = false;
                                    inputContainer.IsVisible = false;
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    };
                }

                // iOS is told the screen changed so VoiceOver picks up the new content.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<IAccessibilityScreenChanged>().ScreenChanged();
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Closes the progress dialog on every path through this method.
                DependencyService.Get<IShowProgressDialog>().dissmissDialog();

            }
        }

        //for showing the new feed count
        async Task ShowInteractionsCount(EventApp.Models.ParticipantInfo myInfo) {
            // Counts interactions by other participants that are newer than the last one recorded
            // in the chat store, then shows or hides the page model's bubble with that count.
            // Everything runs on a thread-pool thread, so the blocking .Result call does not stall
            // the UI. When no interactions are returned at all, the bubble is left as it was.
            try
            {
                await Task.Run(() =>
                {
                    int newFeedCount = 0;
                    bool newFeedIndicator = false;
                    var contextIsCurPage = this.BindingContext as BasePageModel;

                    try
                    {
                        // The stored RecentActivityCount holds the Id of the newest interaction
                        // already seen; anything with a larger Id counts as new.
                        var interactions = DependencyService.Get<IFeedClient>().GetFeedInteractions().Result;
                        //retrieving the count from the database to check the count of unviewed feed's in feed-page
                        RecentActivityCount countObj = DependencyService.Get<IChatSQLClient>().GetInteractionsCount();
                        if (interactions != null)
                        {

                            // The user's own likes and comments never count toward the bubble.
                            interactions.RemoveAll(x => x.ParticipantId == myInfo.participantId);
                            if (interactions != null && interactions.Count > 0)
                            {
                                if (countObj != null)
                                {
                                    // For example, interaction Ids 5, 7 and 9 with a stored Id of
                                    // 6 give 2, so the bubble shows "2".
                                    newFeedCount = interactions.Count(x => x.Id > countObj.Id);
                                }
                                else
                                {
                                    // With no stored record, every remaining interaction counts as
                                    // new.
                                    newFeedCount = interactions.Count;
                                }
                                if (newFeedCount > 0)
                                {
                                    newFeedIndicator = true;
                                    contextIsCurPage.IsVisibleBubbleCount = newFeedIndicator;
                                    contextIsCurPage.BubbleCountLabel = newFeedCount.ToString();
                                }
                                else
                                {
                                    // A zero count sets the label to "0" and hides the bubble.
                                    newFeedIndicator = false;
                                    contextIsCurPage.BubbleCountLabel = newFeedCount.ToString();
                                    contextIsCurPage.IsVisibleBubbleCount = newFeedIndicator;
                                }
                            }
                            else
                            {
                                // Only the user's own interactions, or none, remain: the bubble is
                                // hidden.
                                newFeedIndicator = false;
                                contextIsCurPage.IsVisibleBubbleCount = newFeedIndicator;

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                });
            }catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the tapped post on SinglePostPage. It first sorts the post's likes and comments
        /// with LikeCommentComparer and logs the open to analytics. The same view model and lists
        /// are handed to the new page model, so changes there are visible in this list.
        /// </summary>
        async void ActivityListView_ItemSelected(object sender, ItemTappedEventArgs e)
        {
            // A null item means there is nothing to open, so the method returns before any cast.
            if (e.Item == null)
                return;

            try
            {
                // The sort is applied in place to the lists the feed row holds, so the row keeps
                // the sorted order afterwards.
                var comparer = new LikeCommentComparer();
                (e.Item as ActivityFeedViewModel).LikeList.Sort(comparer);
                (e.Item as ActivityFeedViewModel).CommentList.Sort(comparer);

                    DependencyService.Get<IAnalyticsClient>().TrackOpeningPost(authToken, DependencyService.Get<IUserSettingsManager>().GetEventId(), (e.Item as ActivityFeedViewModel).FirebaseId);
                    var singlePostPage = new SinglePostPage
                    {
                        BindingContext = new SinglePostPageModel
                        {
                            Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
                            OverrideBackButton = true,
                            OverrideRightButton = -1,
                            Post = e.Item as ActivityFeedViewModel,
                            LikeList = (e.Item as ActivityFeedViewModel).LikeList,
                            CommentList = (e.Item as ActivityFeedViewModel).CommentList,
                            LargeImageUrl = (e.Item as ActivityFeedViewModel).LargeImage
                        }
                    };


                    ((ListView)sender).SelectedItem = null;
                    await Navigation.PushAsync(singlePostPage);
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        var RemoveFocus = DependencyService.Get<IRemoveFocus>();
                        // On Android with accessibility on, the feed is taken out of the
                        // navigation stack once the post page is shown, so going back skips it.
                        if (RemoveFocus.isAccessibilityON())
                        {
                            Navigation.RemovePage(this);
                        }
                    }
                

            }
            catch (Exception ex)
            {

            }
        }
    }
}
