/*
 * Builds a page that lists recent interactions on feed posts, one row per post and interaction
 * type, and opens the full post when a row is tapped. The constructor sets bindings, starts
 * participant loading on a background task without awaiting it, and then calls SetUI. SetUI
 * fetches interactions, drops those from participants with no local record and those from the
 * current user, and groups the rest. It turns each group into a RecentActivityViewModel row, saves
 * a count record, and swaps the page content for a ListView. Tapping a row fetches that post,
 * builds an ActivityFeedViewModel and pushes a SinglePostPage bound to a SinglePostPageModel.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RenleDex.Forms.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using RenleDex.Forms.Models;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.PageModels;
using EventApp.Models;

using RenleDex.Forms.ViewModels;
using FFImageLoading.Transformations;

namespace RenleDex.Forms.Pages
{
    using FFImageLoading.Forms;
    using RenleDex.Forms.Controls;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecentActivityPage : TemplatedBasePage
    {
        /// <summary>
        /// Row items for the ListView, created anew on each SetUI run and only when at least one
        /// interaction survives the filters.
        /// </summary>
        ObservableCollection<RecentActivityViewModel> recentList;
        /// <summary>
        /// The current user's info, read in SetUI and used both to drop the user's own interactions
        /// and to exclude them from per-group participant counts.
        /// </summary>
        ParticipantInfo myInfo;

        public RecentActivityPage()
        {
            InitializeComponent();

            // This label comes from the XAML and stays visible only while the XAML content is in
            // place; SetUI replaces the whole Content only when there are interactions to show.
            NoInterectLabel.Text = DependencyService.Get<ITranslationManager>().GetText("NoInterections");
            NoInterectLabel.labelTYpe = "noactivityfeed";
            NoInterectLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            // These bindings use property names on whatever BindingContext is assigned to the page
            // later, not on this class.
            SetBinding(Page.TitleProperty, "Title");
            SetBinding(RightButtonProperty, "RightButton");
            SetBinding(BubbleCountLabelProperty, "BubbleCountLabel");
            SetBinding(IsVisibleBubbleCountProperty, "IsVisibleBubbleCount");
            // LoadParticipants runs on a pool thread and is not awaited, so the GetParticipant
            // lookups in SetUI below may run before it finishes.
            Task.Factory.StartNew(() =>
            {
                DependencyService.Get<IFeedClient>().LoadParticipants();
            });
            SetUI();
        }

        /// <summary>
        /// Adds nothing to the base; the list is built once from the constructor, not refreshed
        /// each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Runs as async void from the constructor, so the constructor returns before the feed call
        /// completes and the content is replaced later on resumption.
        /// </summary>
        async void SetUI()
        {
            try
            {
                // The factory runs once per cell: a 58-unit square first column holds the avatar,
                // and a star-sized second column holds the two text lines.
                DataTemplate recentDataTemplate = new DataTemplate(() =>
                {
                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(58) });
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(58) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    Button iconTextButton = new Button
                    {
                        TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
                        BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
                        FontSize = 24,
                        WidthRequest = 50,
                        HeightRequest = 50,
                        CornerRadius = 28,
                        IsEnabled = true
                    };
                    // Android gets a slightly larger corner radius than other platforms for the
                    // same 50x50 button.
                    if (Device.RuntimePlatform == "Android")
                    {
                        iconTextButton.CornerRadius = 30;
                    }

                    iconTextButton.SetBinding(Button.TextProperty, "ParticipantInitials");
                    // The initials button shares a grid cell with the image and is added after it,
                    // so it sits on top and is shown only when the row has no participant image.
                    iconTextButton.SetBinding(VisualElement.IsVisibleProperty, "HasNoParticipantImage");

                    CachedImage participantImage = new CachedImage
                    {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 55,
                        HeightRequest = 55,
                        Transformations = new List<FFImageLoading.Work.ITransformation> { new CircleTransformation() }
                    };
                    // The bound ParticipantImage is never empty for rows built here, since a blank
                    // IconUrl is replaced with "No_Profile.png".
                    participantImage.SetBinding(CachedImage.SourceProperty, "ParticipantImage");
                    Grid gridParticipantImage = new Grid
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        Children = { participantImage, iconTextButton }
                    };
                    // Avatar goes in column 0 of the single row.
                    grid.Children.Add(gridParticipantImage, 0, 0);
                    StackLayout verrticalStackLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                    {
                        new TextLabel
                        {
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontSize = 15,
                            Margin=new Thickness(5,0,0,0),
                            labelTYpe="participantname"

                        }.Apply(x => x.SetBinding(Label.TextProperty, "InteractionString")).Apply(y=>y.SetDynamicResource(Label.TextColorProperty,
                                                                          "TextPrimaryColor")) ,
                        new TextLabel
                        {
                            FontSize = 12,
                            Margin=new Thickness(5,0,0,0),
                            labelTYpe="posttime"
                        }.Apply(x => x.SetBinding(Label.TextProperty, "TimeSinceLastPost"))

                        .Apply(y=>y.SetDynamicResource(Label.TextColorProperty,
                                                                          "TextSecondaryColor"))
                    }
                    };
                    grid.Children.Add(verrticalStackLayout, 1, 0);
                    grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                    grid.Padding = new Thickness(5, 2, 5, 2);
                    ContentView contentView = new ContentView
                    {
                        Content = grid,
                        Padding = new Thickness(5)
                    };
                    contentView.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                    return new ViewCell { View = contentView };

                });

                // Each distinct participant id is checked once against the local store, and ids
                // with no record are collected for removal.
                List<RecentActivityModel> interactionModels = null;
                interactionModels = await DependencyService.Get<IFeedClient>().GetFeedInteractions();
                List<int> list = new List<int>();
                foreach (var item in interactionModels.Select(x=>x.ParticipantId).Distinct())
                {
                    if(DependencyService.Get<IChatSQLClient>().GetParticipant(item) == null)
                    {
                        list.Add(item);
                    }
                }
                // Example: interactions from participants 4, 4 and 9 where 9 has no local record
                // give list [9], and every interaction from 9 is removed.
                if(list.Count>0)
                {
                    foreach (var particiant in list)
                    {
                        interactionModels.RemoveAll(x=> x.ParticipantId == particiant);
                    }
                }
                myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                // Drops the current user's own interactions; myInfo must be non-null here, or the
                // lambda throws and the catch ends the method.
                interactionModels.RemoveAll(x => x.ParticipantId == myInfo.participantId);
                // The first element after this sort is what is saved below as the count record's
                // TimeStamp and Id.
                interactionModels.Sort(new FeedInteractionComparer());
                if (interactionModels!=null)
                {
                    if (interactionModels.Count > 0)
                    {
                        // Anonymous types compare by value, so Distinct yields one entry per
                        // (ActivityFeedId, CommentTypeId) pair; three likes and one comment on the
                        // same post give two groups and so two rows.
                        var groupbyPosts = interactionModels.Select(interaction => new { interaction.ActivityFeedId, interaction.CommentTypeId })
                                                          .Distinct()
                                       .ToList();
                        recentList = new ObservableCollection<RecentActivityViewModel>();
                        if (groupbyPosts != null)
                        {
                            foreach (var model in groupbyPosts)
                            {
                                // The static string.Equals compares by ordinal and returns true
                                // when both ids are null.
                                List<RecentActivityModel> recentActivityModelList = interactionModels.Where(x => string.Equals(x.ActivityFeedId, model.ActivityFeedId) && x.CommentTypeId == model.CommentTypeId).ToList();
                                if (recentActivityModelList != null && recentActivityModelList.Count > 0)
                                {
                                    // The newest interaction in the group decides the name, time
                                    // and post id shown on the row.
                                    var distinctRecentModel = recentActivityModelList.OrderByDescending(x => x.TimeStamp).First();
                                    // Counts distinct participants in the group, not interactions:
                                    // A liking twice and B once gives 2, which is passed with the
                                    // newest participant's name to build the row text.
                                    int totalCount = interactionModels.Where(x => string.Equals(x.ActivityFeedId, model.ActivityFeedId) && x.CommentTypeId == model.CommentTypeId && x.ParticipantId != myInfo.participantId).Select(x => x.ParticipantId).Distinct().Count();
                                    Participants participant = DependencyService.Get<IChatSQLClient>().GetParticipant(distinctRecentModel.ParticipantId);
                                    // A group whose newest participant has no local record
                                    // produces no row, even though it still counts toward the
                                    // saved total.
                                    if (participant != null)
                                    {
                                        var interactionString = FeedHelper.GetFeedInteractionString(participant.FirstName + " " + participant.LastName,
                                                                                                    totalCount, model.CommentTypeId);

                                        // HasNoParticipantImage and the "No_Profile.png" fallback
                                        // come from the same IconUrl test, so the initials button
                                        // shows exactly when the placeholder image is used.
                                        recentList.Add(new RecentActivityViewModel
                                        {
                                            InteractionString = interactionString,
                                            ParticipantImage = string.IsNullOrWhiteSpace(participant.IconUrl) ? "No_Profile.png"
                                                                        : participant.IconUrl,
                                            TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(distinctRecentModel.TimeStamp.ToLocalTime()),
                                            PostId = distinctRecentModel.ActivityFeedId,
                                            HasNoParticipantImage = string.IsNullOrWhiteSpace(participant.IconUrl),
                                            ParticipantInitials = FeedHelper.GetNameInitials(participant.FirstName, participant.LastName)
                                        });
                                    }
                                }

                            }

                        }
                        // Count is the number of filtered interactions, not rows: five
                        // interactions across two groups save 5, marked as read.
                        RecentActivityCount recentActivityCount = new RecentActivityCount();
                        recentActivityCount.Count = interactionModels.Count;
                        recentActivityCount.IsRead = true;
                        recentActivityCount.TimeStamp = interactionModels[0].TimeStamp;
                        recentActivityCount.Id = interactionModels[0].Id;
                        DependencyService.Get<IChatSQLClient>().SaveInteractionsCount(recentActivityCount);
                        // The 60-unit bottom margin keeps the last rows clear of whatever sits at
                        // the bottom of the templated page.
                        ListView recentListView = new ListView
                        {
                            ItemsSource = recentList,
                            ItemTemplate = recentDataTemplate,
                            Margin = new Thickness(0, 0, 0, 60)
                        };
                        recentListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
                        // Uneven rows let each cell take the height of its wrapped interaction
                        // text.
                        recentListView.HasUnevenRows = true;
                        recentListView.SeparatorColor = Color.Gray;
                        recentListView.SeparatorVisibility = SeparatorVisibility.Default;
                        // Replaces the XAML content, including the no-interactions label, with the
                        // list.
                        Content = new StackLayout
                        {
                            Children = { recentListView }
                        };
                        Content.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");

                        // The handler is attached only when the list is built, so a page left with
                        // its XAML content has no tap handling.
                        recentListView.ItemTapped +=ListView_ItemTappedAsync;
                    }

                }
            }
            catch (Exception e)
            {
                // Any exception ends the method with no message, leaving whatever Content was set
                // at that point.
                return;
            }
        }

        /// <summary>
        /// Async void event handler; the post is looked up by the PostId of the tapped row.
        /// </summary>
        async void ListView_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            // Reads SelectedItem rather than the event's item and casts both sender and item;
            // tapping relies on the selection already being set.
            var recentActivityVM = (RecentActivityViewModel)((ListView)sender).SelectedItem;
            ActivityFeedModel activityFeedModel = await DependencyService.Get<IFeedClient>().GetActivityFeed(recentActivityVM.PostId);
            if (activityFeedModel != null)
            {
                ParticipantInfo participantInfo = DependencyService.Get<IDBManager>().GetMyInfo();
                Participants participant = DependencyService.Get<IChatSQLClient>().GetParticipant(activityFeedModel.ParticipantId);

                // Only on iOS, and only for posts with a small image and no stored height, is the
                // image height measured before the view model is built.
                if (Device.RuntimePlatform == "iOS" && !string.IsNullOrEmpty(activityFeedModel.SmallImageUrl) &&
                        activityFeedModel.Height == 0)
                {
                    activityFeedModel.Height = DependencyService.Get<IDeviceInfo>().GetPostImageHeight(activityFeedModel.SmallImageUrl);
                }
                // Every post opened from this page is marked IsMyPost, and HasNoParticipantImage
                // is set when GetProfileImage returns the "No_Profile.png" placeholder.
                var archivedPostVM = new ActivityFeedViewModel
                {
                    ParticipantName = FeedHelper.GetParticipantName(participant, activityFeedModel, participantInfo),
                    ParticipantTitleAndCompany = FeedHelper.GetTitleAndCompany(participant),
                    ParticipantImage = FeedHelper.GetProfileImage(participant, activityFeedModel, participantInfo),
                    ParticipantId = activityFeedModel.ParticipantId,
                    PostText = activityFeedModel.Comment,
                    IsPostApproved = activityFeedModel.IsApproved,
                    LikesCount = FeedHelper.GetLikesCountFormatted(activityFeedModel.ActivityFeedLikeCounts),
                    CommentsCount = FeedHelper.GetCommentsCountFormatted(activityFeedModel.ActivityFeedCommentsCount),
                    IsPostWithImage = FeedHelper.IsPostWithImage(activityFeedModel.ActivityFeedPostTypeId),
                    IsMyPost = true,
                    TimeSinceLastPost = FeedHelper.GetTimeSinceLastPost(activityFeedModel.CreatedOn.ToLocalTime()),
                    PostImage = activityFeedModel.SmallImageUrl,
                    LikeFont = FeedHelper.GetLikeFont(activityFeedModel, participantInfo),
                    IsLiked = FeedHelper.GetIsLiked(activityFeedModel, participantInfo),
                    Comments = activityFeedModel.ActivityFeedCommentsDtos,
                    CommentList = FeedHelper.GetCommentVM(activityFeedModel, participantInfo),
                    LikeList = FeedHelper.GetLikesVM(activityFeedModel, participantInfo),
                    LargeImage = activityFeedModel.ImageUrl,
                    FirebaseId = activityFeedModel.FirebaseId,
                    PostImageHeight = activityFeedModel.Height,
                    HasNoParticipantImage = FeedHelper.GetProfileImage(participant, activityFeedModel, participantInfo).Equals("No_Profile.png"),
                    ParticipantInitials = FeedHelper.GetParticipantNameInitials(participant, activityFeedModel, participantInfo)
                };

                var post = new SinglePostPage();

                // The page model gets its own copies of the like list, comment list and large
                // image URL taken from the post view model just built.
                post.BindingContext = new SinglePostPageModel
                {
                    Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
                    OverrideBackButton = true,
                    OverrideRightButton = -1,
                    Post = archivedPostVM,
                    LikeList = archivedPostVM.LikeList,
                    CommentList = archivedPostVM.CommentList,
                    LargeImageUrl = archivedPostVM.LargeImage,
                };
                // The row selection is cleared only after the push completes and only when the
                // post was found; when GetActivityFeed returns null, nothing happens and the row
                // stays selected.
                await Navigation.PushAsync(post);

                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
