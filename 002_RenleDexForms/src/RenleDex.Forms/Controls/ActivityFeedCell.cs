/*
 * Builds, entirely in code, the list cell for one activity feed post. The cell has four rows: a
 * header with the avatar, name and date/edit menu, the post text with an optional image, the like
 * and comment counts, and the like and comment buttons. Every bound control reads from the
 * ActivityFeedViewModel that the list sets as BindingContext. A like tap updates that model first
 * and then sends the like or unlike in the background. A comment tap or the edit menu pushes a
 * PostPage, and a delete removes the model from the list's ObservableCollection once the feed
 * client reports success.
 */
using EventApp.Models;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using RenleDex.Forms.ViewModels;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A ViewCell whose BindingContext is expected to be an ActivityFeedViewModel; the handlers and
    /// OnAppearing cast to that type.
    /// </summary>
    class ActivityFeedCell : ViewCell
    {
        CachedImage postImg;
        /// <summary>
        /// The like icon and like text are fields so the like tap handler and OnAppearing can
        /// recolour them after construction.
        /// </summary>
        FontAwesomeLabel lblLikeIcon;
        TextLabel  lblLikeText;
        /// <summary>
        /// imgLayout is a field because OnAppearing sets its accessible name from the bound
        /// participant.
        /// </summary>
        StackLayout imgLayout, likeCmntInfoLayout;
        /// <summary>
        /// Builds the whole visual tree and wires every gesture, then enables or disables the like
        /// and comment buttons from the stored participant info.
        /// </summary>
        public ActivityFeedCell()
        {
            // Define a grid to be the main content area of our cell
            Grid layout = new Grid
            {
                // Define 4 separate rows - 1 for the image view, 1 for the post content, 1 for the post
                // status labels (date, #likes, etc) and 1 for like and comment labels
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = new GridLength( 40) }
                }
            };

            // Define the subgrid for the top row, needed for positioning the participant avatar image
            Grid imgGridTop = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(58) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Margin = new Thickness(0, 5, 0, 0)
            };

            // The avatar area is exposed to screen readers as one element, with translated help
            // text; its accessible name is filled in later by OnAppearing.
            imgLayout = new StackLayout { Padding = new Thickness(3, 1, 3, 3), Orientation = StackOrientation.Horizontal };
            imgLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            imgLayout .SetValue(AutomationProperties.HelpTextProperty, DependencyService.Get<ITranslationManager>().GetText("viewprofile_label"));
           // This one recognizer is added both to the avatar area and to the name/title stack, so
           // a tap on either opens the poster's profile.
           var viewProfileTapRecognizer = new TapGestureRecognizer();
            viewProfileTapRecognizer.Tapped += ViewProfileGestureRecognizer_Tapped;
            imgLayout.GestureRecognizers.Add(viewProfileTapRecognizer);
            // Shows the poster's initials when there is no profile picture; a 41 by 41 button with
            // corner radius 20 (about half of 41) is drawn as a circle.
            var initialsButton = new Button
            {
                TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
                BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
                FontSize = 17,
                WidthRequest = 41,
                HeightRequest = 41,
                CornerRadius = 20,
                IsEnabled = true
            };
            // Android overrides the corner radius set in the initializer above.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
            {
                initialsButton.CornerRadius = 30;
            }


            initialsButton.SetBinding(Button.TextProperty, nameof(ActivityFeedViewModel.ParticipantInitials));
            // A button consumes its own taps, so it needs Clicked as well; the handler reads the
            // view model from the button's inherited BindingContext.
            initialsButton.Clicked += ViewProfileGestureRecognizer_Tapped; ;

            // Profile picture, cropped to a circle, with the same default image shown while
            // loading and on error.
            var profileImg = new CachedImage()
            {
                Aspect = Aspect.AspectFit,
                WidthRequest = 50,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsOpaque = true,
                LoadingPlaceholder = "No_Profile.png",
                ErrorPlaceholder = "No_Profile.png",
                DownsampleToViewSize = true,
                Transformations = new List<ITransformation>() { new CircleTransformation() }

            };
            // Bound by literal property name rather than nameof, so the string must match the view
            // model property exactly.
            profileImg.SetBinding(CachedImage.SourceProperty, "ParticipantImage");


            // Both children sit in the same single cell of this grid; the initials button is added
            // last, so it draws over the picture when it is visible.
            Grid imgGridTopItems = new Grid()
            {
                WidthRequest = 41,
                HeightRequest = 41
            };
            imgGridTopItems.Children.Add(profileImg);
            imgGridTopItems.Children.Add(initialsButton);

            imgLayout.Children.Add(imgGridTopItems);

            // The initials button appears only when the model says there is no participant image,
            // so it never hides a loaded picture.
            initialsButton.SetBinding(VisualElement.IsVisibleProperty, nameof(ActivityFeedViewModel.HasNoParticipantImage));
            // The grid subelement that shows the participant name and title/company name
            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };


            // Labels for the text
            TextLabel nameLabel = new TextLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, 5, 0, 0),
                labelTYpe = "participantname"
            };
            // Colours come from dynamic resources so that a theme change recolours cells already
            // on screen.
            nameLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            nameLabel.SetBinding(Label.TextProperty, nameof(ActivityFeedViewModel.ParticipantName));
            nameLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);


            TextLabel titleLabel = new TextLabel
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, 5, 0, 0),
                labelTYpe = "participanttitle"
            };
            titleLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            titleLabel.SetBinding(Label.TextProperty, nameof(ActivityFeedViewModel.ParticipantTitleAndCompany));
            titleLabel. SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            stackLayout.Children.Add(nameLabel);
            stackLayout.Children.Add(titleLabel);

            // Reuses the avatar's tap recognizer, so the name area leads to the same profile page.
            stackLayout.GestureRecognizers.Add(viewProfileTapRecognizer);

            // The grid subelement that shows the post date
            StackLayout dateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(10, 5, 5, 10),
                Spacing = 0
            };

            // label for the fa icon
            FontAwesomeLabel editIcon = new FontAwesomeLabel
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                FontSize = 16,
                Text = char.Parse(char.ConvertFromUtf32(0xf141)).ToString(),
                Margin = new Thickness(0, 0, 10, 0)
            };
            // The edit menu icon appears only on the current user's own posts.
            editIcon.SetBinding(VisualElement.IsVisibleProperty, nameof(ActivityFeedViewModel.IsMyPost));
            editIcon.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            // The same edit recognizer is attached to the icon and to the whole date column, which
            // gives the small icon a larger tap area.
            TapGestureRecognizer editTapRecognizer = new TapGestureRecognizer();
            editTapRecognizer.Tapped += EditGestureRecognizer_Tapped;
            editIcon.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            // On iOS the translated text becomes the screen reader name; on other platforms it is
            // set as the AutomationId.
            if (Device.RuntimePlatform == Device.iOS)
            {
                editIcon.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("EditPost"));
            }

            else
            {
                editIcon.AutomationId = DependencyService.Get<ITranslationManager>().GetText("EditPost");
            }
            editIcon.GestureRecognizers.Add(editTapRecognizer);

            // Label for the date
            TextLabel dateLabel = new TextLabel
            {
                HorizontalTextAlignment = TextAlignment.End,
                LineBreakMode = LineBreakMode.NoWrap,
                Margin = new Thickness(0, 0, 10, 0),
                labelTYpe = "posttime"
            };
            // Relative post time, such as a value computed from the post date by FeedHelper.
            dateLabel.SetBinding(Label.TextProperty, nameof(ActivityFeedViewModel.TimeSinceLastPost));
            dateLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");
            dateLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            dateLayout.Children.Add(editIcon);
            dateLayout.Children.Add(dateLabel);

            dateLayout.GestureRecognizers.Add(editTapRecognizer);

            // The date column is input transparent whenever IsMyPost is false, so taps on other
            // people's posts never reach the edit recognizer.
            dateLayout.SetBinding(VisualElement.InputTransparentProperty, nameof(ActivityFeedViewModel.IsMyPost),converter: new BoolInverter());

            // Add all that to the grid
            imgGridTop.Children.Add(imgLayout, 0, 0);
            // Header columns are 58 wide for the avatar, star width for name and title, and auto
            // width for the date column.
            imgGridTop.Children.Add(stackLayout, 1, 0);
            imgGridTop.Children.Add(dateLayout, 2, 0);


            // The post text
            LimitedLabel postText = new LimitedLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(10, 5),
                LinesLimit = 4
            };
            // The post text and the image below it share imgStack, so a post without an image
            // shows only text.
            postText.SetBinding(Label.TextProperty, nameof(ActivityFeedViewModel.PostText));

            postText.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            // The post image

            postImg = new CachedImage()
            {
            
                Aspect = Aspect.AspectFill,
                LoadingPlaceholder = "placeholder.png",
                WidthRequest = DependencyService.Get<IDeviceInfo>().GetWidth(),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsOpaque = true,
                DownsampleToViewSize = true,
                Margin = new Thickness(0, 10, 0, 5)



            };
            // Only on iOS is the height bound to PostImageHeight; other platforms size the image
            // through FillAndExpand.
            if (Device.RuntimePlatform == Device.iOS)
            {
                postImg.SetBinding(VisualElement.HeightRequestProperty, nameof(ActivityFeedViewModel.PostImageHeight));
            }
            postImg.SetBinding(CachedImage.SourceProperty, "PostImage");
            // Hidden for text-only posts.
            postImg.SetBinding(VisualElement.IsVisibleProperty, nameof(ActivityFeedViewModel.IsPostWithImage));

            // Text above image, held in a stack as wide as the device.
            var imgStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation=StackOrientation.Vertical,
                WidthRequest = DependencyService.Get<IDeviceInfo>().GetWidth()
                
            };
            imgStack.Children.Add(postText);
            imgStack.Children.Add(postImg);

            // Outer wrapper placed in grid row 1, whose height is Auto, so the row grows with the
            // text and image.
            StackLayout postImgLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical

            };
            
            postImg.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);

            postImgLayout.Children.Add(imgStack);

         
            // Counts row, placed in the fixed 20 high grid row.
            likeCmntInfoLayout = new StackLayout();
            likeCmntInfoLayout.Orientation = StackOrientation.Horizontal;
            likeCmntInfoLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            likeCmntInfoLayout.Padding = new Thickness(10, 0, 10, 0);

            // Likes count aligned to the start and comments count to the end, each 150 wide.
            var totalLikeNum = new TextLabel
            {
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.Start,
                labelTYpe = "likestext"
            };
            // LikesCount is a formatted string; the like handler reads the number back out of its
            // first word.
            totalLikeNum.SetBinding(Label.TextProperty, nameof(ActivityFeedViewModel.LikesCount));
            totalLikeNum.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

            var totalCmntNum = new TextLabel
            {
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.NoWrap,
                HorizontalTextAlignment = TextAlignment.End,
                labelTYpe = "likestext"
            };
            totalCmntNum.SetBinding(Label.TextProperty, nameof(ActivityFeedViewModel.CommentsCount));
            totalCmntNum.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

            likeCmntInfoLayout.Children.Add(totalLikeNum);
            likeCmntInfoLayout.Children.Add(totalCmntNum);

            // The social row holds a divider line above the like and comment buttons.
            StackLayout socialLayout = new StackLayout();
            socialLayout.Orientation = StackOrientation.Vertical;
            socialLayout.Padding = new Thickness(0, 0);

            var leftSocialLayout = new StackLayout();
            leftSocialLayout.Orientation = StackOrientation.Horizontal;
            // label for the fa icon
            lblLikeIcon = new FontAwesomeLabel
            {
                Text = char.Parse(char.ConvertFromUtf32(0xf164)).ToString(),
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap
            };
            // Like colour and weight are bound to LikeColor and LikeFont; the like handler changes
            // LikeFont and sets the colours directly.
            lblLikeIcon.SetBinding(Label.TextColorProperty, "LikeColor");

            // Label for like button
            lblLikeText = new TextLabel
            {
                WidthRequest = 100,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center,

                Text = DependencyService.Get<ITranslationManager>().GetText("TxtLike"),
                labelTYpe = "likebutton"
            };
            lblLikeText.SetBinding(TextLabel.CustomFontSizeProperty, "LikeFont");
            lblLikeText.SetBinding(Label.TextColorProperty, "LikeColor");

            // The 40 left padding on this row, mirrored by the comment row's 40 right padding,
            // keeps both buttons in from the edges.
            StackLayout likeLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };

            // button to like the post
            likeLayout.Padding = new Thickness(40, 0, 0, 0);
            likeLayout.Children.Add(lblLikeIcon);
            likeLayout.Children.Add(lblLikeText);
            likeLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            likeLayout.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TxtLike"));
            var likeTapRecognizer = new TapGestureRecognizer();
            // Toggles the like on the bound post; while offline it returns before any state
            // changes.
            likeTapRecognizer.Tapped += (object s, EventArgs e) => {   try
                                                                        { 
                                                                         
                                                                            if (!CrossConnectivity.Current.IsConnected) 
                                                                                return;

                                                                            // The sender is likeLayout; its parent is
                                                                            // leftSocialLayout and that one's parent is
                                                                            // socialLayout, whose inherited BindingContext is
                                                                            // the post model.
                                                                            var stk = (StackLayout)s; 
                                                                            var fbIdModel = (ActivityFeedViewModel)stk.Parent.Parent.BindingContext; 
                                                                            // Only the first space-separated word is used, and
                                                                            // it must parse as an integer; if it is 3, a like
                                                                            // gives GetLikesCountFormatted(4) and an unlike
                                                                            // gives GetLikesCountFormatted(2). A parse failure
                                                                            // throws into the catch, so no server call is made.
                                                                            string[] tempArray = fbIdModel.LikesCount.Split(' '); 
                                                                            // The current user's stored info supplies the id
                                                                            // used to add or remove the like entry.
                                                                            ParticipantInfo myInfo = DependencyService.Get<IDBManager>().GetMyInfo(); 
                                                                            // Entry for the current user in the like list; a
                                                                            // blank IconUrl falls back to the default picture
                                                                            // and sets HasNoParticipantImage.
                                                                            var currentParticipant = new LikeCommentViewModel { ParticipantId = myInfo.participantId, Subtext = FeedHelper.GetTitleAndCompany(myInfo), ParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl, ParticipantName = myInfo.FirstName + " " + myInfo.LastName, Timestamp = FeedHelper.GetTimeSinceLastPost(DateTime.Now), CreatedOn = DateTime.Now, ParticipantInitials = FeedHelper.GetParticipantNameInitials(null, null, myInfo), HasNoParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl) };
                                                                            // Liked, change like button state
                                                                            if (fbIdModel.IsLiked)
                                                                            {
                                                                                // Unlike: clear the flag, return the text to normal
                                                                                // weight and dim the icon and label.
                                                                                fbIdModel.IsLiked = false;
                                                                                fbIdModel.LikeFont = "normal";
                                                                                lblLikeIcon.SetDynamicResource(Label.TextColorProperty, "TextquaternaryColor");
                                                                                lblLikeText.SetDynamicResource(Label.TextColorProperty, "TextquaternaryColor");

                                                                                fbIdModel.LikesCount = FeedHelper.GetLikesCountFormatted(int.Parse(tempArray[0].ToString()) - 1);

                                                                                // RemoveAll drops every entry with the current
                                                                                // user's id, so duplicates cannot survive an unlike.
                                                                                fbIdModel.LikeList.RemoveAll(x => x.ParticipantId == myInfo.participantId);
                                                                                // Screen reader users hear that the state changed,
                                                                                // since only colour and weight change on screen.
                                                                                DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("postunliked_event"));

                                                                            }
                                                                            // Not liked, change button state, and create the like object 
                                                                            else
                                                                            {
                                                                                // Like: set the flag, make the label bold and use
                                                                                // the primary colour.
                                                                                fbIdModel.IsLiked = true;
                                                                                fbIdModel.LikeFont = "bold";

                                                                                lblLikeIcon.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                                                                                lblLikeText.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                                                                                fbIdModel.LikesCount = FeedHelper.GetLikesCountFormatted(int.Parse(tempArray[0].ToString()) + 1);

                                                                                // Adds the user to the local like list so it is
                                                                                // current without a reload.
                                                                                fbIdModel.LikeList.Add(currentParticipant);
                                                                                DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("postliked_event"));
                                                                            }
                                                                            // Send the like/unlike call to Firebase
                                                                            Task.Run(new Action(async () => await DependencyService.Get<IFeedClient>().LikeUnlikePost(fbIdModel.FirebaseId, fbIdModel.IsLiked))); } catch (Exception ex) { } };
            likeLayout.GestureRecognizers.Add(likeTapRecognizer);

            // label for the fa icon
            FontAwesomeLabel commentIcon = new FontAwesomeLabel
            {
                Text = char.Parse(char.ConvertFromUtf32(0xf075)).ToString(),
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 20
            };
            // Comment button colours come from the ternary theme colour resource.
            commentIcon.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");
            StackLayout commentLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.EndAndExpand };
            // The fixed RGB colour set in this initializer is replaced by the dynamic resource a
            // few lines below.
            TextLabel commentLabel = new TextLabel
            {
                TextColor = Color.FromRgb(74, 74, 74),
                VerticalOptions = LayoutOptions.Center,

                Text = DependencyService.Get<ITranslationManager>().GetText("TxtComment"),
                labelTYpe = "commentbutton"
            };
            // On Android the comment label gets a minimum width of 120.
            if (Device.RuntimePlatform == Device.Android)
            {
                commentLabel.MinimumWidthRequest = 120;
            }
            commentLabel.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");
            // button to comment on the post

            commentLayout.Padding = new Thickness(0, 0, 40, 0);
            commentLayout.Children.Add(commentIcon);
            commentLayout.Children.Add(commentLabel);
            commentLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            commentLayout.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TxtComment"));
            // One unit high divider with 10 side margins, drawn above the buttons.
            BoxView boxViewLayout = new BoxView();
            boxViewLayout.HeightRequest = 1;
            boxViewLayout.Margin = new Thickness(10, 0, 10, 0);
            boxViewLayout.SetDynamicResource(BoxView.ColorProperty, "TextSecondaryColor");
            boxViewLayout.SetDynamicResource(BoxView.BackgroundColorProperty, "TextSecondaryColor");

            socialLayout.Children.Add(boxViewLayout);
            leftSocialLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            leftSocialLayout.Children.Add(likeLayout);
            leftSocialLayout .Children.Add(commentLayout);
            socialLayout.Children.Add(leftSocialLayout);

            var commentTapRecognizer = new TapGestureRecognizer();
            // Opens the comment composer for this post; the sender is commentLayout, which has the
            // same two-parent path to the post model as the like button.
            commentTapRecognizer.Tapped += async (object s, EventArgs e) =>     
            {
                var fbIdModel = (ActivityFeedViewModel)((StackLayout)s).Parent.Parent.BindingContext;
                // NavStack supplies the top page, whose Navigation is used to push the composer.
                var currentPage = NavStack.GetNavigationStackTop();
                PostPage commentsPage = new PostPage();
                // The composer receives the feed model and that model's own CommentList, so
                // comments added there show up in the post's list.
                commentsPage.BindingContext = new PostPageModel
                {
                    Title = DependencyService.Get<ITranslationManager>().GetText("NewComment"),
                    OverrideBackButton = true,
                    OverrideRightButton = -1,
                    Attach = false,
                    SubmitButton = DependencyService.Get<ITranslationManager>().GetText("postSubmit").ToUpper(),
                    IsComment = true,
                    feedModel = fbIdModel,
                    CommentList = fbIdModel.CommentList
                };
                await currentPage.Navigation.PushAsync(commentsPage);
            };
            commentLayout.GestureRecognizers.Add(commentTapRecognizer);

            // Add images to the layout
            layout.Children.Add(imgGridTop, 0, 0);
            // Row 1 holds text and image, row 2 the counts, and row 3 the buttons.
            layout.Children.Add(postImgLayout, 0, 1);
            layout.Children.Add(likeCmntInfoLayout, 0, 2);
            layout.Children.Add(socialLayout, 0, 3);

            layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");


            // Like and comment stay enabled only when stored info exists with both a first and a
            // last name; otherwise both are disabled and drawn grey.
            var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();
            if (myInfo != null && !string.IsNullOrWhiteSpace(myInfo.FirstName) && !string.IsNullOrWhiteSpace(myInfo.LastName))
            {
                likeLayout.IsEnabled = true;
                commentLayout.IsEnabled = true;
            }
            else
            {
                likeLayout.IsEnabled = false;
                commentLayout.IsEnabled = false;
                lblLikeIcon.TextColor = Color.Gray;
                lblLikeText.TextColor = Color.Gray;
                commentIcon.TextColor = Color.Gray;
                commentLabel.TextColor = Color.Gray;
            }

            // The grid sits inside a ContentView with 10 vertical padding, whose background colour
            // differs from the grid's and frames each post.
            View = new ContentView { Content = layout, Padding = new Thickness(0, 10) };
            View.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondarybackgroundColor");
        }

        /// <summary>
        /// Handles taps on the edit icon or date column; the sender's BindingContext is the post
        /// model.
        /// </summary>
        async void EditGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var current = NavStack.GetNavigationStackTop();
                var context = (sender as View).BindingContext as ActivityFeedViewModel;
               string answer;
               // Approved posts offer Edit and Delete; unapproved posts offer only Delete.
               if (context.IsPostApproved) {
                   answer = await PopUpHelper.DisplayCustomActionSheet(current, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null, DependencyService.Get<ITranslationManager>().GetText("EditPost"), DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
                   } else {
                   answer = await PopUpHelper.DisplayCustomActionSheet(current, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null, DependencyService.Get<ITranslationManager>().GetText("DeletePost")); 
               } 

                // The choice is matched against the translated option text, so a Cancel answer
                // matches neither branch and nothing happens.
                if (answer.Equals(DependencyService.Get<ITranslationManager>().GetText("EditPost")))
                {
                    // The cell's own BindingContext, the same post model the sender inherits, is
                    // handed to the edit page.
                    var fbIdModel = (ActivityFeedViewModel)BindingContext;
                    PostPage nextPage = new PostPage();
                    // The edit page starts with the current post text and is flagged as an edit of
                    // this feed model.
                    nextPage.BindingContext = new PostPageModel
                    {
                        Title = DependencyService.Get<ITranslationManager>().GetText("EditPost"),
                        OverrideBackButton = true,
                        OverrideRightButton = -1,
                        Attach = false,
                        EditText = context.PostText,
                        SubmitButton = DependencyService.Get<ITranslationManager>().GetText("TxtEdit").ToUpper(),
                        IsEditPost = true,
                        feedModel = fbIdModel
                    };

                    await current.Navigation.PushAsync(nextPage);
                }
                else if (answer.Equals(DependencyService.Get<ITranslationManager>().GetText("DeletePost")))
                {
                    // The progress dialog is shown on the main thread before the background delete
                    // starts.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("DeletingTxt"));
                    });
                    // The delete request runs on a background task; all UI changes inside are sent
                    // back to the main thread.
                    await Task.Run(async () =>
                    {
                        // delete the firebase post
                        var result = await DependencyService.Get<IFeedClient>().DeleteFeedPost(context.FirebaseId);

                        if (!result.ErrorOccured)
                        {
                            // Walks up from the sender to the ListView, trying six levels first
                            // and then five, since the icon and the date column sit at different
                            // depths.
                            var listView = (((sender as View).Parent.Parent.Parent.Parent.Parent.Parent) as ListView) ?? (((sender as View).Parent.Parent.Parent.Parent.Parent) as ListView);
                            Device.BeginInvokeOnMainThread(() => {
                                (listView.ItemsSource as ObservableCollection<ActivityFeedViewModel>).Remove(context);
                                // The cell's third ancestor is treated as the feed page and asked
                                // to refresh its list.
                                var parent = (ActivityFeedPage)this.Parent.Parent.Parent;
                                if (parent != null) {
                                    parent.ActivityListRefresh();
                                }

                                // The dialog is dismissed only after removal and refresh are done.
                                DependencyService.Get<IShowProgressDialog>().dissmissDialog();
                            });
                            DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("feeddeleted_event"));
                        }
                        else
                        {
                            // If the delete fails, only the dialog is closed and the post stays in
                            // the list.
                            Device.BeginInvokeOnMainThread(() => DependencyService.Get<IShowProgressDialog>().dissmissDialog());
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception in the flow still closes the progress dialog, which may have been
                // opened.
                DependencyService.Get<IShowProgressDialog>().dissmissDialog();
            }
        }

        /// <summary>
        /// Opens the profile of the post's author; the id comes from the sender's bound model, and
        /// the cell's third ancestor is passed as the feed page.
        /// </summary>
        void ViewProfileGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Sender may be the avatar stack, the name stack or the initials button; all
                // inherit the post model.
                int participantId = ((sender as View).BindingContext as ActivityFeedViewModel).ParticipantId;
                DependencyService.Get<IUserProfileInformationHelper>().OpenUserProfileInformation(participantId, (ActivityFeedPage)this.Parent.Parent.Parent);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs when the cell is shown and reapplies the per-post accessibility name and like
        /// colours from the current model.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing(); 
    
            // Any other BindingContext, including null, leaves the cell unchanged.
            if (!(BindingContext is ActivityFeedViewModel viewmodel))
                return;
            // The avatar's screen reader name can only be set once a model is bound, so it is set
            // here rather than in the constructor.
            imgLayout.SetValue(AutomationProperties.NameProperty, viewmodel.ParticipantName);
            // Colours follow IsLiked: primary for a liked post, quaternary otherwise, the same
            // resources the like handler uses.
            if (viewmodel.IsLiked)
            {
                lblLikeIcon.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
                lblLikeText.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            }
            else
            {
                lblLikeIcon.SetDynamicResource(Label.TextColorProperty, "TextquaternaryColor");
                lblLikeText.SetDynamicResource(Label.TextColorProperty, "TextquaternaryColor");
            }
                
        }

    }

}
