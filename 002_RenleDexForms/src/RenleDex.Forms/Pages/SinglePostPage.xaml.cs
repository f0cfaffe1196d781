/*
 * Builds, entirely in code, the screen for one activity-feed post with its likes and comments, and
 * handles the taps on it. The page expects a SinglePostPageModel as BindingContext: every layout
 * binding resolves either "Post.*" on that model or its "CommentList". OnAppearing copies
 * model.Post and the current user's record into fields, and the like, profile and comment-edit
 * handlers read those fields. Liking updates the post model and the labels locally before the
 * server call is started in the background. Editing or deleting a post or comment either opens a
 * PostPage or, after a successful delete, updates the lists or navigates to the activity feed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EventApp.Models;
using FFImageLoading.Forms;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.ViewModels;
using Plugin.Connectivity;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace RenleDex.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SinglePostPage : TemplatedBasePage
	{
		#region Private variables

		/// <summary>
		/// Rendered comment rows. A successful comment delete removes the matching row view from
		/// this list's Children directly, in addition to removing the item from the model's
		/// CommentList.
		/// </summary>
		private StackLayoutList commentList;
		/// <summary>
		/// The post shown, taken from the page model in OnAppearing. It is null until the page has
		/// appeared at least once; the profile and comment handlers read it.
		/// </summary>
		private ActivityFeedViewModel activityFeedModel;
		/// <summary>
		/// Current user's record, loaded in OnAppearing. The like handler uses it to build the
		/// liker entry and to match ParticipantId when unliking.
		/// </summary>
		private ParticipantInfo myInfo;
		private string imagePath = "";
		/// <summary>
		/// Kept as fields, with the two like labels below, because OnAppearing and the like tap
		/// recolour them after SetUI has built them.
		/// </summary>
		private CachedImage postImg;
		private FontAwesomeLabel lblLikeIcon;
		private TextLabel lblLikeText;

		#endregion

		#region Layout

		/// <summary>
		/// Kept as a field so OnAppearing can set its screen-reader name once the post's author is
		/// known.
		/// </summary>
		private StackLayout imgLayout;

		#endregion

		/// <summary>
		/// Set to true just before the like-list popup is pushed; nothing in this page sets it back
		/// to false.
		/// </summary>
		public bool isLikeListPopUpOpened;

		/// <summary>
		/// The UI is built once, here, and not per appearance; Title and RightButton follow the
		/// page model's properties of those names through bindings.
		/// </summary>
		public SinglePostPage()
		{
			InitializeComponent();

			SetBinding(TitleProperty, "Title");
			SetBinding(RightButtonProperty, "RightButton");

			// A dynamic resource, so the background follows the theme's "backgroundColor" whenever
			// that resource changes.
			SetDynamicResource(BackgroundColorProperty, "backgroundColor");

			// Runs after InitializeComponent, so the Content assigned at the end of SetUI is the
			// page's final content.
			SetUI();
		}

		/// <summary>
		/// Runs every time the page comes into view, so the cached post, the user record and the
		/// like colours are refreshed on each return to the page.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Precondition: BindingContext must already be a SinglePostPageModel here, otherwise
			// the cast throws.
			var model = (SinglePostPageModel) BindingContext;
			activityFeedModel = model.Post;

			// Uses ?. because the null check on the post only comes after this line; with no post
			// the avatar's name is set to null.
			imgLayout.SetValue(AutomationProperties.NameProperty, activityFeedModel?.ParticipantName);

			// Loaded before the early return, so myInfo is refreshed even when there is no post.
			myInfo = DependencyService.Get<RenleDex.Forms.Interfaces.IDBManager>().GetMyInfo();

			if (activityFeedModel == null) return;

			// Liked posts use "TextPrimaryColor" and unliked ones "TextquaternaryColor", the same
			// pair of keys the like tap switches between.
			if (activityFeedModel.IsLiked)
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

		/// <summary>
		/// Five grid rows, top to bottom: a 50-unit header, the post body sized to its content, a
		/// 20-unit row of counts, a 50-unit like/comment bar, and the comment list taking the rest.
		/// The grid is wrapped in a ScrollView at the end.
		/// </summary>
		private void SetUI()
		{
			var layout = new Grid()
			{
				RowDefinitions =
				{
					new RowDefinition {Height = new GridLength(50)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)},
					new RowDefinition {Height = new GridLength(20)},
					new RowDefinition {Height = new GridLength(50)},
					new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
				}
			};

			// Header columns: 58 units for the avatar, the remaining width for the name and title,
			// and just enough for the edit icon and time.
			var headerLayout = new Grid()
			{
				ColumnDefinitions =
				{
					new ColumnDefinition {Width = new GridLength(58)},
					new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
					new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)}
				},
				Margin = new Thickness(0, 5, 0, 0),
			};

			imgLayout = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(3, 1, 3, 3),

			};

			// The initials button sits over the profile picture in the same grid cell and is only
			// visible when the post has no participant image, so one or the other shows.
			var btnInitials = new Button()
			{
				TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
				BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
				FontSize = 17,
				WidthRequest = 41,
				HeightRequest = 40,
				CornerRadius = 20
			};
			// Android gets a larger corner radius than other platforms for the same 41×40 button.
			if (Device.RuntimePlatform == "Android")
			{ btnInitials.CornerRadius = 30; }

			btnInitials.SetBinding(Button.TextProperty, "Post.ParticipantInitials");
			// Tapping the initials opens the author's profile, the same action as tapping the
			// avatar area.
			btnInitials.Clicked += ViewProfileGestureRecognizer_Tapped;

			var imgUser = new CachedImage()
			{
				Aspect = Aspect.AspectFit,
				WidthRequest = 50,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				IsOpaque = true,
				Transformations = new List<FFImageLoading.Work.ITransformation>()
				{
					new CircleTransformation()
				}
			};
			imgUser.SetBinding(CachedImage.SourceProperty, "Post.ParticipantImage");

			// Both children share one cell; btnInitials is added last, so it draws over imgUser
			// when visible.
			var layoutProfile = new Grid()
			{
				WidthRequest = 41,
				HeightRequest = 40,
				Children =
				{
					imgUser,
					btnInitials
				}
			};

			imgLayout.Children.Add(layoutProfile);

			btnInitials.SetBinding(IsVisibleProperty, "Post.HasNoParticipantImage");

			// Puts the avatar in the accessibility tree with a translated hint; the name itself is
			// set later in OnAppearing.
			imgLayout.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			imgLayout.SetValue(AutomationProperties.HelpTextProperty, DependencyService.Get<ITranslationManager>().GetText("viewprofile_label"));
			// This one recognizer instance is attached to the avatar here and to the name block
			// below, so both open the same profile.
			var profileTapGesture = new TapGestureRecognizer();
			profileTapGesture.Tapped += ViewProfileGestureRecognizer_Tapped;
			imgLayout.GestureRecognizers.Add(profileTapGesture);

			// Name and title stack; tapping it opens the profile through the shared recognizer.
			var UserLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Spacing = 1
			};

			var lblUserName = new TextLabel()
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				Margin = new Thickness(0, 5, 0, 0),
				labelTYpe = "participantname",
			};
			lblUserName.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
			lblUserName.SetBinding(TextLabel.TextProperty, "Post.ParticipantName");

			var lblUserTitle = new TextLabel()
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				Margin = new Thickness(0, 5, 0, 0),
				
				labelTYpe = "participanttitle",
			};
			lblUserTitle.SetBinding(TextLabel.TextProperty, "Post.ParticipantTitleAndCompany");
			lblUserTitle.SetDynamicResource(TextLabel.TextColorProperty, "TextPrimaryColor");

			UserLayout.Children.Add(lblUserName);
			UserLayout.Children.Add(lblUserTitle);

			UserLayout.GestureRecognizers.Add(profileTapGesture);

			var containerLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.End,
				Padding = new Thickness(0),
				Spacing = 0,
			};

			// Edit/actions icon for the post, shown only when Post.IsMyPost is true.
			var lblEdit = new FontAwesomeLabel()
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				LineBreakMode = LineBreakMode.NoWrap,
				FontSize = 16,
				Text = "\uf141",
				Margin = new Thickness(0, 0, 10, 0)
				
			};

			lblEdit.SetBinding(IsVisibleProperty, "Post.IsMyPost");
			lblEdit.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

			lblEdit.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			// On iOS the translated "EditPost" text becomes the accessibility name; on other
			// platforms it is assigned to AutomationId.
			if (Device.RuntimePlatform == "iOS")
			{
				lblEdit.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("EditPost"));
			}
			else
			{
				lblEdit.AutomationId = DependencyService.Get<ITranslationManager>().GetText("EditPost");
			}
			// The same edit recognizer is attached to the icon and to the whole icon-plus-time
			// block.
			var tapGestureRecognizerEdit = new TapGestureRecognizer();
			tapGestureRecognizerEdit.Tapped += EditGestureRecognizer_Tapped;
			lblEdit.GestureRecognizers.Add(tapGestureRecognizerEdit);

			var lblPostTime = new TextLabel()
			{
				HorizontalTextAlignment = TextAlignment.End,
				LineBreakMode = LineBreakMode.NoWrap,
				Margin = new Thickness(0, 0, 10, 0),

				labelTYpe = "posttime",
			};
			
			lblPostTime.SetBinding(TextLabel.TextProperty, "Post.TimeSinceLastPost");
			lblPostTime.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

			containerLayout.Children.Add(lblEdit);
			containerLayout.Children.Add(lblPostTime);

			// InputTransparent is bound to the inverse of IsMyPost: for someone else's post
			// (IsMyPost false → InputTransparent true) the block ignores touches, so the edit menu
			// cannot open.
			containerLayout.GestureRecognizers.Add(tapGestureRecognizerEdit);
			containerLayout.SetBinding(InputTransparentProperty, "Post.IsMyPost",
				converter: new BoolInverter());

			// Children.Add(view, column, row): avatar, name block and edit/time block go into
			// columns 0, 1 and 2 of the single header row.
			headerLayout.Children.Add(imgLayout, 0, 0);
			headerLayout.Children.Add(UserLayout, 1, 0);
			headerLayout.Children.Add(containerLayout, 2, 0);

			var postText = new AwesomeHyperLinkLabel()
			{
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(10, 5),
			};

			postText.SetBinding(TextLabel.TextProperty, "Post.PostText");
			postText.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
			
			// Post image, as wide as the device reports, decoded at the view's size, with a
			// placeholder while loading; hidden when the post has no image.
			postImg = new CachedImage()
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Center,
				DownsampleToViewSize = true,
				LoadingPlaceholder = "placeholder.png",
				BitmapOptimizations = true,
				WidthRequest = DependencyService.Get<IDeviceInfo>().GetWidth(),
				IsOpaque = true,

				Margin = new Thickness(0, 10, 0, 5)
			};
			postImg.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			postImg.SetValue(AutomationProperties.NameProperty, "");
			postImg.SetBinding(CachedImage.SourceProperty, "Post.LargeImage");
			postImg.SetBinding(IsVisibleProperty, "Post.IsPostWithImage");

			var imgTapGestureRecognizer = new TapGestureRecognizer();

			// The full-size viewer uses the page model's LargeImageUrl and the post's rotation,
			// both read from BindingContext at tap time rather than when the page was built.
			imgTapGestureRecognizer.Tapped += (s, e) =>
			{
				DependencyService.Get<IPictureHelper>().OpenImage((BindingContext as SinglePostPageModel).LargeImageUrl, 
				                                                         this, 
				                                                         DependencyService.Get<ITranslationManager>().GetText("ImageDetailTitle"), 
				                                                         (BindingContext as SinglePostPageModel).Post.ImageRotationOrientation);

			};
			postImg.GestureRecognizers.Add(imgTapGestureRecognizer);

			var titleLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				WidthRequest = DependencyService.Get<IDeviceInfo>().GetWidth(),
				Orientation = StackOrientation.Vertical,
				Children = {postText, postImg}
			};
			
			var titleContainerLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				Orientation = StackOrientation.Vertical,
				Children = {titleLayout}
			};
			
			var participantLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			// Shows the formatted likes text; the like handler later parses its first
			// space-separated token as the numeric count.
			var lblLikesCount = new TextLabel
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				WidthRequest = 150,
				LineBreakMode = LineBreakMode.NoWrap,
				HorizontalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(10, 0, 0, 0),

				labelTYpe = "likestext",
			};
			
			lblLikesCount.SetBinding(TextLabel.TextProperty, "Post.LikesCount");
			lblLikesCount.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

			var tapLikesCount = new TapGestureRecognizer();

			// Opens a popup listing who liked the post, handing it the page model's LikeList.
			// Android pushes it as a modal page; other platforms use the popup plugin. Exceptions
			// from building or pushing it are discarded.
			tapLikesCount.Tapped += async (s, e) =>
			{
				try
				{
					var popupPageData = new LikeListPopupPage
					{
						BindingContext = new LikeListPageModel()
						{
							LikeList = (this.BindingContext as SinglePostPageModel).LikeList
						}
					};

					isLikeListPopUpOpened = true;
					if (Device.OS == TargetPlatform.Android)
					{
						await Navigation.PushModalAsync(popupPageData);
					}
					else
					{
						await Navigation.PushPopupAsync(popupPageData);
					}
				}
				catch (Exception) { }
			};

			lblLikesCount.GestureRecognizers.Add(tapLikesCount);

			var lblCommentsCount = new TextLabel
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				WidthRequest = 150,
				LineBreakMode = LineBreakMode.NoWrap,
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 0, 10, 0),

				labelTYpe = "likestext",
			};
			
			lblCommentsCount.SetBinding(TextLabel.TextProperty, "Post.CommentsCount");
			lblCommentsCount.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

			var likeCommentLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(0, 0)
			};

			participantLayout.Children.Add(lblLikesCount);
			participantLayout.Children.Add(lblCommentsCount);

			var likeLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			// Like icon; its colour binding to Post.LikeColor is followed by explicit resource
			// colours from OnAppearing and from the like tap.
			lblLikeIcon = new FontAwesomeLabel()
			{
				Text = "\uf164",
				FontSize = 20,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.NoWrap
			};
			lblLikeIcon.SetBinding(Label.TextColorProperty, "Post.LikeColor");

			lblLikeText = new TextLabel()
			{
				VerticalOptions = LayoutOptions.Center,
				LineBreakMode = LineBreakMode.NoWrap,
				WidthRequest = 100,
				Text = DependencyService.Get<ITranslationManager>().GetText("TxtLike"),

				labelTYpe = "likebutton",
			};

			
			lblLikeText.SetBinding(Label.TextColorProperty, "Post.LikeColor");
			// The like text's font size follows Post.LikeFont, which the like handler switches
			// between "normal" and "bold".
			lblLikeText.SetBinding(TextLabel.CustomFontSizeProperty, "Post.LikeFont");

			var likeContainer = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(40, 0, 0, 0),

				Children =
				{
					lblLikeIcon,
					lblLikeText
				}
			};
			likeContainer.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			likeContainer.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TxtLike"));
			var likeTapGestureRecognizer = new TapGestureRecognizer();
			// Toggles the like for the current user. Offline, it only shows an alert and changes
			// nothing. Otherwise it flips IsLiked, the font, the colours, the count and the
			// LikeList locally, announces the change to screen readers, and only then starts the
			// server call.
			likeTapGestureRecognizer.Tapped += (s, e) =>
			{
				try
				{
					if (!CrossConnectivity.Current.IsConnected)
					{
						PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("InternetRequiredLikes"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						return;
					}

					// The post is read from BindingContext at tap time, not from the
					// activityFeedModel field.
					var model = (SinglePostPageModel)BindingContext;
					var fbIdModel = model.Post;

					// The count is recovered from the display text: with LikesCount "5 Likes",
					// countLikes[0] is "5", so a like formats 6 and an unlike formats 4.
					var countLikes = fbIdModel.LikesCount.Split(' ');
					// Entry describing the current user as a liker, stamped with the current time;
					// it is built in both cases but only added to LikeList when liking.
					var likeCommentViewModel = new LikeCommentViewModel
					{
						Subtext = $"{FeedHelper.GetTitleAndCompany(myInfo)}",
						ParticipantId = myInfo.participantId,
						ParticipantImage = myInfo.IconUrl,
						ParticipantName = $"{myInfo.FirstName} {myInfo.LastName}",
						Timestamp = $"{FeedHelper.GetTimeSinceLastPost(DateTime.Now)}",
						CreatedOn = DateTime.Now,
						ParticipantInitials = FeedHelper.GetParticipantNameInitials(null, null, myInfo),
						HasNoParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl),
					};

					if (fbIdModel.IsLiked)
					{
						fbIdModel.IsLiked = false;
						fbIdModel.LikeFont = "normal";
						lblLikeIcon.SetDynamicResource(Label.TextColorProperty, "TextquaternaryColor");
						lblLikeText.SetDynamicResource(Label.TextColorProperty, "TextquaternaryColor");
						fbIdModel.LikesCount = FeedHelper.GetLikesCountFormatted((int.Parse($"{countLikes[0]}") - 1));
						// RemoveAll drops every entry with the user's ParticipantId, so repeated
						// entries for that user all go.
						fbIdModel.LikeList.RemoveAll(x => x.ParticipantId == myInfo.participantId);
						DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("postunliked_event"));
					}
					else
					{
						fbIdModel.IsLiked = true;
						fbIdModel.LikeFont = "bold";
						lblLikeIcon.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
						lblLikeText.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
						fbIdModel.LikesCount = FeedHelper.GetLikesCountFormatted((int.Parse($"{countLikes[0]}") + 1));
						fbIdModel.LikeList.Add(likeCommentViewModel);
						DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("postliked_event"));
					}
					// The server update runs on a background thread and the handler does not wait
					// for it, so the local state set above is already shown whatever the call
					// returns.
					Task.Run(async () =>
					{
						await DependencyService.Get<IFeedClient>().LikeUnlikePost(fbIdModel.FirebaseId, fbIdModel.IsLiked);
					});
				}
				catch (Exception) { }
			}; 
			likeContainer.GestureRecognizers.Add(likeTapGestureRecognizer);

			var lblCommentIcon = new FontAwesomeLabel()
			{
				Text = "\uf075",
				VerticalOptions = LayoutOptions.Center,
				FontSize = 20
			};
			
			lblCommentIcon.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");
			
			var lblComment = new TextLabel()
			{
				TextColor = Color.FromRgb(74, 74, 74),
				VerticalOptions = LayoutOptions.Center,
				Text = DependencyService.Get<ITranslationManager>().GetText("TxtComment"),

				labelTYpe = "commentbutton",
			};
			// On Android the comment label gets a minimum width of 120.
			if (Device.RuntimePlatform == "Android")
			{
				lblComment.MinimumWidthRequest = 120;
			}
			
			lblComment.SetDynamicResource(Label.TextColorProperty, "TextTernaryColor");

			var commentContainer = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Padding = new Thickness(0, 0, 40, 0),

				Children =
				{
					lblCommentIcon,
					lblComment
				}
			};
			commentContainer.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			commentContainer.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TxtComment"));
			// Thin themed separator above the like/comment bar.
			var boxView = new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Gray, Margin = new Thickness(10, 0) };
			boxView.SetDynamicResource(BackgroundColorProperty, "TextSecondaryColor");
			likeCommentLayout.Children.Add(boxView);
			likeLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			likeLayout.Children.Add(likeContainer);
			likeLayout.Children.Add(commentContainer);

			likeCommentLayout.Children.Add(likeLayout);

			var commentTapGestureRecognizer = new TapGestureRecognizer();
			// Opens a PostPage in new-comment mode that shares this post and the page model's
			// CommentList. On iOS the page is first passed to the native navigation helper. This
			// page is removed from the stack only after the push completes, so going back skips
			// it.
			commentTapGestureRecognizer.Tapped += async (s, e) =>
			{
				var model = (SinglePostPageModel)BindingContext;
				var fbIdModel = model.Post;

				var newCommentPage = new PostPage();
				newCommentPage.BindingContext = new PostPageModel
				{
					Title = DependencyService.Get<ITranslationManager>().GetText("NewComment"),
					OverrideBackButton = true,
					OverrideRightButton = -1,
					Attach = false,
					SubmitButton = DependencyService.Get<ITranslationManager>().GetText("postSubmit").ToUpper(),
					IsComment = true,
					feedModel = fbIdModel,
					CommentList = model.CommentList,
				};

				if (Device.RuntimePlatform == "iOS")
				{
					DependencyService.Get<IHandleNavigationiOS>().PassContext(newCommentPage);
				}

				await Navigation.PushAsync(newCommentPage);
				Navigation.RemovePage(this);
			};

			commentContainer.GestureRecognizers.Add(commentTapGestureRecognizer);

			// Builds one row per comment. Its bindings resolve against each comment item, the same
			// LikeCommentViewModel that CommentEditGesture_Tapped reads from the sender. Row 0 of
			// the grid is one unit high, and all content goes in row 1.
			var explorerDataTemplate = new DataTemplate(() =>
			{
				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition {Width = new GridLength(45)},
						new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
						new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)}
					},
					RowDefinitions =
					{
						new RowDefinition {Height = 1},
						new RowDefinition {Height = GridLength.Auto}
					},
					Margin = new Thickness(0, 5, 0, 0),
				};

				var commentProfileContainer = new StackLayout()
				{
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Start,
					Padding = new Thickness(3, 0, 3, 3)
				};

				// Same initials-over-picture arrangement as the header, 39 units tall, shown only
				// when the comment author has no image.
				var btnInitials = new Button()
				{
					TextColor = DependencyService.Get<IColorManager>().GetThemedForegroundColor(),
					BackgroundColor = DependencyService.Get<IColorManager>().GetThemedBackgroundColor(),
					FontSize = 17,
					WidthRequest = 41,
					HeightRequest = 39,
					CornerRadius = 20,
					IsEnabled = true
				};
				if (Device.RuntimePlatform == "Android")
				{ btnInitials.CornerRadius = 30; }

				btnInitials.SetBinding(Button.TextProperty, "ParticipantInitials");

				var imgProfile = new CachedImage()
				{
					HeightRequest = 45,
					Aspect = Aspect.AspectFit,
					Transformations = new List<FFImageLoading.Work.ITransformation>()
					{
						new CircleTransformation()
					}
				};
				imgProfile.SetBinding(CachedImage.SourceProperty, "ParticipantImage");

				var layoutProfile = new Grid()
				{
					WidthRequest = 41,
					HeightRequest = 39,
					Children =
					{
						imgProfile,
						btnInitials
					}
				};

				var lblEdit = new FontAwesomeLabel()
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					FontSize = 16,
					Text = "\uf141",
					Margin = new Thickness(0, 0, 10, 0),
				};
				// Per-comment edit icon, visible only for the user's own comments.
				lblEdit.SetBinding(IsVisibleProperty, "IsMyComment");
				lblEdit.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

				commentProfileContainer.Children.Add(layoutProfile);

				btnInitials.SetBinding(IsVisibleProperty, "HasNoParticipantImage");

				var tapGestureRecognizerEdit = new TapGestureRecognizer();
				// The handler finds the comment through the icon's inherited BindingContext, so
				// one handler serves every row.
				tapGestureRecognizerEdit.Tapped += CommentEditGesture_Tapped;

				lblEdit.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
				if (Device.RuntimePlatform == "iOS")
				{
					lblEdit.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("EditPost"));
				}
				else
				{
					lblEdit.AutomationId = DependencyService.Get<ITranslationManager>().GetText("EditPost");
				}
				lblEdit.GestureRecognizers.Add(tapGestureRecognizerEdit);
				
				var cmtPartInfoLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Orientation = StackOrientation.Vertical,
					Spacing = 3
				};

				var lblCommentedParticipant = new TextLabel
				{
					LineBreakMode = LineBreakMode.TailTruncation,
					Margin = new Thickness(0, 0, 0, 0),

					labelTYpe = "participantname",
				};
				lblCommentedParticipant.SetBinding(TextLabel.TextProperty, "ParticipantName");
				lblCommentedParticipant.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

				var lblCommentTitleCompany = new TextLabel
				{
					LineBreakMode = LineBreakMode.WordWrap,

					labelTYpe = "posttext",
				};
				lblCommentTitleCompany.SetBinding(TextLabel.TextProperty, "Subtext");
				lblCommentTitleCompany.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
				
				var lblCommentTime = new TextLabel
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,

					labelTYpe = "posttime",
				};
				lblCommentTime.SetBinding(TextLabel.TextProperty, "Timestamp");
				lblCommentTime.SetDynamicResource(Label.TextColorProperty, "TextSecondaryColor");

				// The edit icon and the time stack in this layout. The delete handler climbs from
				// the icon to this layout and then to the row grid, and removes that grid from
				// commentList.Children.
				var containerTime = new StackLayout()
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					Orientation = StackOrientation.Vertical,
					Margin = new Thickness(0, 2, 10, 0),
					Children =
					{
						lblEdit,
						lblCommentTime
					}
				};

				cmtPartInfoLayout.Children.Add(lblCommentedParticipant);
				cmtPartInfoLayout.Children.Add(lblCommentTitleCompany);

				grid.Children.Add(commentProfileContainer, 0, 1);
				grid.Children.Add(cmtPartInfoLayout, 1, 1);
				grid.Children.Add(containerTime, 2, 1);

				// Each row is a ViewCell whose View is the grid built above.
				return new ViewCell { View = grid };
			});

			// The bottom margin of 70 leaves space under the last comment.
			commentList = new StackLayoutList()
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 10, 0, 70),
				ItemTemplate = explorerDataTemplate,
			};

			// Items come from the page model's CommentList, the same list the new-comment page
			// receives.
			commentList.SetBinding(StackLayoutList.ItemsSourceProperty, "CommentList");

			layout.Children.Add(headerLayout, 0, 0);
			layout.Children.Add(titleContainerLayout, 0, 1);
			layout.Children.Add(participantLayout, 0, 2);
			layout.Children.Add(likeCommentLayout, 0, 3);
			layout.Children.Add(commentList, 0, 4);

			// Like and comment are enabled only when a user record exists and both first and last
			// name are non-blank; otherwise they are disabled and their labels greyed. This check
			// runs once, at construction.
			var thisUser = DependencyService.Get<RenleDex.Forms.Interfaces.IDBManager>().GetMyInfo();
			if (thisUser != null && !string.IsNullOrWhiteSpace(thisUser.FirstName) && !string.IsNullOrWhiteSpace(thisUser.LastName))
			{
				likeContainer.IsEnabled = true;
				commentContainer.IsEnabled = true;
			}
			else
			{
				likeContainer.IsEnabled = false;
				commentContainer.IsEnabled = false;
				lblLikeIcon.TextColor = Color.Gray;
				lblLikeText.TextColor = Color.Gray;
				lblCommentIcon.TextColor = Color.Gray;
				lblComment.TextColor = Color.Gray;
			}

			// The whole grid, comment list included, scrolls as one unit.
			var scrollViewSV = new ScrollView
			{
				Content = layout
			};

			Content = scrollViewSV;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

		}

		/// <summary>
		/// Offers edit or delete for one comment, showing the action sheet on the page from
		/// NavStack.GetNavigationStackTop(). Edit opens a PostPage preloaded with the comment text
		/// and then removes this page. Delete calls the server in the background; on success it
		/// updates the model list, the count and the visible rows on the main thread.
		/// </summary>
		private async void CommentEditGesture_Tapped(object sender, EventArgs e)
		{
			var current = NavStack.GetNavigationStackTop();
			var context = (sender as View).BindingContext as LikeCommentViewModel;
			var action = await PopUpHelper.DisplayCustomActionSheet(current, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null,
											   DependencyService.Get<ITranslationManager>().GetText("EditComment"),
											   DependencyService.Get<ITranslationManager>().GetText("DeleteComment"));
			// Choices are matched by their translated text; Cancel or any other result matches
			// neither branch and does nothing.
			if (action.Equals(DependencyService.Get<ITranslationManager>().GetText("EditComment")))
			{
				var newCommentPage = new PostPage();
				newCommentPage.BindingContext = new PostPageModel
				{
					Title = DependencyService.Get<ITranslationManager>().GetText("EditComment"),
					OverrideBackButton = true,
					OverrideRightButton = -1,
					Attach = false,
					EditText = context.Subtext,
					SubmitButton = DependencyService.Get<ITranslationManager>().GetText("TxtEdit").ToUpper(),
					IsCommentUpdate = true,
					cmntModel = context,
					feedModel = activityFeedModel,
				};
				// Push and removal both go through the top page's Navigation, not this page's own.
				await current.Navigation.PushAsync(newCommentPage);
				current.Navigation.RemovePage(this);
			}
			else if (action.Equals(DependencyService.Get<ITranslationManager>().GetText("DeleteComment")))
			{
				// The progress dialog is shown on the main thread; it is dismissed by the success
				// path or by the failure block below.
				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("DeletingTxt"));
				});
				// Set only inside the background task; because the task is awaited before the
				// check below, the check sees its final value.
				var deleted = false;
				try
				{
				await Task.Run(async () =>
				{
					var deleteResult = await DependencyService.Get<IFeedClient>().DeleteComments(context.CommentId.ToString());
					if (!deleteResult.ErrorOccured)
					{
						deleted = true;
						Device.BeginInvokeOnMainThread(() =>
						{
							activityFeedModel.CommentList.Remove(context);
							// Example: CommentsCount "3 comments" parses to 3 and is reformatted
							// with 2; the row view is removed in the next step.
							activityFeedModel.CommentsCount = FeedHelper.GetCommentsCountFormatted(int.Parse(activityFeedModel.CommentsCount.Split(' ')[0]) - 1);
							commentList.Children.Remove((sender as View).Parent.Parent as View);
							DependencyService.Get<IShowProgressDialog>().dissmissDialog();
							DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("cmntdeleted_event"));
						});
					}
				});
				}
				catch (Exception) { }
				// Reached on an error result or on any exception from the delete, and dismisses
				// the dialog before showing the server-error alert.
				if (!deleted)
				{
					DependencyService.Get<IShowProgressDialog>().dissmissDialog();
					await PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
				}
			}
		}

		/// <summary>
		/// Post actions: an approved post offers Edit and Delete, and a post not yet approved
		/// offers only Delete. Edit opens a PostPage on top of this page. A successful delete opens
		/// a fresh activity feed and removes this page.
		/// </summary>
		private async void EditGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			var model = (SinglePostPageModel)BindingContext;
			var fbIdModel = model.Post;

			var action = "";
			if (fbIdModel.IsPostApproved)
			{
				action = await PopUpHelper.DisplayCustomActionSheet(this, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null,
											DependencyService.Get<ITranslationManager>().GetText("EditPost"),
											DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
			}
			else
			{
				action = await PopUpHelper.DisplayCustomActionSheet(this, DependencyService.Get<ITranslationManager>().GetText("ChooseAction"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null,
														DependencyService.Get<ITranslationManager>().GetText("DeletePost"));
			}
			if (action.Equals(DependencyService.Get<ITranslationManager>().GetText("EditPost")))
			{
				var editPost = new PostPage();
				editPost.BindingContext = new PostPageModel
				{
					Title = DependencyService.Get<ITranslationManager>().GetText("EditPost"),
					OverrideBackButton = true,
					OverrideRightButton = -1,
					Attach = false,
					EditText = fbIdModel.PostText,
					SubmitButton = DependencyService.Get<ITranslationManager>().GetText("TxtEdit").ToUpper(),
					feedModel = fbIdModel,
					IsEditPost = true
				};
				// Editing pushes the PostPage without removing this page, unlike the comment
				// flows.
				await Navigation.PushAsync(editPost);
			}
			else if (action.Equals(DependencyService.Get<ITranslationManager>().GetText("DeletePost")))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("DeletingTxt"));
				});
				var deleted = false;
				try
				{
				await Task.Run(async () =>
				{
					var deleteResult = await DependencyService.Get<IFeedClient>().DeleteFeedPost(fbIdModel.FirebaseId);
					if (!deleteResult.ErrorOccured)
					{
						deleted = true;
						// The feed page is created inside the background task; only its binding
						// context, the navigation and the dialog dismissal run on the main thread.
						var activityFeedPage = new ActivityFeedPage();
						Device.BeginInvokeOnMainThread(() =>
						{
							activityFeedPage.BindingContext = new ActivityFeedPageModel
							{
								Title = DependencyService.Get<ITranslationManager>().GetText("Slider_ActivityFeed"),
								OverrideBackButton = false,
								OverrideRightButton = 2
							};
							// The feed page is pushed before this page is removed, and the push is
							// not awaited before the removal.
							Navigation.PushAsync(activityFeedPage);
							DependencyService.Get<IShowProgressDialog>().dissmissDialog();
							Navigation.RemovePage(this);
							DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("feeddeleted_event"));
						});
					}
				});
				}
				catch (Exception) { }
				// Any failure path leaves deleted false, so the dialog is closed and a
				// server-error alert shown.
				if (!deleted)
				{
					DependencyService.Get<IShowProgressDialog>().dissmissDialog();
					await PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
				}
			}
		}

		/// <summary>
		/// On iOS, if any popup from the popup plugin is still open when this page leaves view, a
		/// "ClosePopUp" message is sent.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			var popupStack = PopupNavigation.Instance.PopupStack;
			if (Device.RuntimePlatform == "iOS" && popupStack.Count > 0)
			{
				MessagingCenter.Send(new ChatStartMessage(), "ClosePopUp");
			}
		}

		/// <summary>
		/// Opens the post author's profile using activityFeedModel's ParticipantId, so it needs
		/// OnAppearing to have run. Any exception is discarded.
		/// </summary>
		private void ViewProfileGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			try
			{
				var participantId = activityFeedModel.ParticipantId;

				DependencyService.Get<IUserProfileInformationHelper>().OpenUserProfileInformation(participantId, this);
			}
			catch (Exception) { }
		}
	}
}
