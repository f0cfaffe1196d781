/*
 * Builds and runs the screen for writing a feed post, writing a new comment, editing a comment or
 * editing a post, with an optional photo for new posts. The constructor lays out the controls in
 * code and binds them to the PostPageModel binding context. OnAppearing caches that model and its
 * feed item. The submit handler then checks its flags in a fixed order (new comment, comment
 * update, post edit, new post) and calls the matching IFeedClient method off the UI thread before
 * navigating away. AddPhoto and RemovePhoto swap the attach icon for a preview and back, and keep
 * the chosen bytes in imageBytes for the new-post upload.
 */
using FFImageLoading.Forms;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.ViewModels;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EventApp.Models;

namespace RenleDex.Forms.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PostPage : TemplatedBasePage
	{
		/// <summary>
		/// Post kinds whose names, through ToString, are sent as the post type string; the comment,
		/// comment-update and edit paths always send Comment.
		/// </summary>
		public enum FeedPostType
		{
			Image,          //Image
			ImageWithComment,//Image with comment
			Comment      //Only comment
		}

		/// <summary>
		/// Exposed with a private setter; this class never assigns it.
		/// </summary>
		public ContentPage MainPage
		{
			get;
			private set;
		}

		/// <summary>
		/// Album folder passed to the camera plugin for photos taken from this page.
		/// </summary>
		private const string CONST_TAKE_PHOTO_FOLDER_NAME = "Feed_Photos";

		private Grid grid;
		private ActivityIndicator activityIndicator;
		public PlaceholderEditor editor;
		private TextLabel attachLabel;
		private FontAwesomeLabel attachButton;
		private CachedImage attachImage;
		private Button btnSubmit;
		private StackLayout attachStack;

		/// <summary>
		/// Translated action-sheet labels, read once per page instance; AddPhoto compares the
		/// chosen action against freshly fetched texts for the same keys.
		/// </summary>
		private string CONST_TAKE_PHOTO_BUTTON_FROM_GALLERY = DependencyService.Get<ITranslationManager>().GetText("ChooseGallery");
		private string CONST_TAKE_PHOTO_BUTTON_TAKE_PHOTO = DependencyService.Get<ITranslationManager>().GetText("TakePhoto");
		/// <summary>
		/// Bytes of the attached photo, or null when none is attached; set by AddPhoto, cleared by
		/// RemovePhoto and by cancelling the action sheet, read by the new-post upload.
		/// </summary>
		private byte[] imageBytes;
		private bool IsComment;
		private bool IsCommentUpdate;
		private bool IsEditPost;
		/// <summary>
		/// Byte thresholds: photos of 5,000,000 bytes or more are flagged for extra compression,
		/// and photos over 20,000,000 bytes are rejected in AddPhoto.
		/// </summary>
		public const int maxImageSize = 5000000;
		public const int maxSizeAllowed = 20000000;
		private ActivityFeedViewModel fbModel;
		PostPageModel postModel;
		ParticipantInfo myInfo;
		/// <summary>
		/// Static, so it is shared by every PostPage instance; this class only reads it, and on iOS
		/// a true value makes a typed comment or post count as empty.
		/// </summary>
		public static bool IsPlaceHolder = false;
		/// <summary>
		/// Bottom margin for the submit button on Android, computed in SetUI from the soft-key
		/// navigation bar height.
		/// </summary>
		private Thickness droidThickness = new Thickness(0, 0, 0, 0);
		public PostPage()
		{
			InitializeComponent();
			SetDynamicResource(BackgroundColorProperty, "backgroundColor");
			SetBinding(TitleProperty, "Title");
			SetBinding(RightButtonProperty, "RightButton");
			SetUI();
		}

		private StackLayout scrollStack;

		/// <summary>
		/// Builds the whole control tree in code: a two-row grid with a scrolling editor and attach
		/// area in the star row, and the submit button in the auto-sized row. It also loads the
		/// current participant's info, which later comment entries use.
		/// </summary>
		private void SetUI()
		{
			grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 0, 0, 0), Margin = 0, RowSpacing = 0 }; 

			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			// This padding is replaced by the second iOS check below, so iOS ends up with 10 on
			// every side.
			if (Device.RuntimePlatform == Device.iOS)
			{
				//FOR IPHONE
				grid.Padding = new Thickness(0, 10, 0, 0); 
			}

			editor = new PlaceholderEditor()
			{
				Placeholder = DependencyService.Get<ITranslationManager>().GetText("PlaceHolderText"),
				Margin = new Thickness(0),
				Keyboard = Keyboard.Create(KeyboardFlags.All),
				HeightRequest = 100
			};


			if (Device.RuntimePlatform == Device.iOS)
			{
				//FOR IPHONE
				grid.Padding = new Thickness(10); 
			}
			// Focusing the editor opens the keyboard through the platform helper; OnDisappearing
			// hides it again.
			editor.Focused += Editor_Focused;

			// Editor.Text binds two-way by default, so the model's EditText follows what the user
			// types. The new-post path reads EditText, while the comment paths read editor.Text
			// directly.
			editor.SetBinding(Editor.TextProperty, "EditText");
			editor.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

			var editorGrid = new Grid();
			editorGrid.Children.Add(editor);
			// Editor area height is 35% of the device height reported by IDeviceInfo; for example,
			// a height of 800 gives 280.
			editorGrid.HeightRequest = DependencyService.Get<IDeviceInfo>().GetHeight() * 0.35;

			scrollStack = new StackLayout { Orientation = StackOrientation.Vertical };

			var editorFrame = new Frame { Content = editorGrid, Padding = 10, Margin = new Thickness(10), HasShadow = false };
			editorFrame.SetDynamicResource(Frame.OutlineColorProperty, "TextSecondaryColor");
			editorFrame.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
			scrollStack.Children.Add(editorFrame);

			attachLabel = new TextLabel()
			{
				Text = DependencyService.Get<ITranslationManager>().GetText("AttachText"),
			};
			attachLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
			// attachStack keeps a fixed shape: the label at index 0 and either the attach button
			// or the photo preview at index 1. ShowAttachedPhotoOnPage and RemovePhoto rely on
			// this when they remove index 1.
			attachLabel.labelTYpe = "postattach";

			attachButton = new FontAwesomeLabel
			{
				Text = "\uf03e",
				Margin = new Thickness(5, 2, 2, 2),
				FontSize = 50,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			attachButton.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

			attachStack = new StackLayout();
			attachStack.Children.Add(attachLabel);
			attachStack.Children.Add(attachButton);
			attachStack.Margin = 10;

			attachButton.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			attachButton.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("attachapicture_label"));


			scrollStack.Children.Add(attachStack);

			// ScrollView
			var scrollView = new ScrollView();
			scrollView.Content = scrollStack;
			grid.Children.Add(scrollView, 0, 0);

			// activity indicator
			activityIndicator = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Color = Color.DimGray,
				IsVisible = false,
				IsRunning = false
			};

			var attTapRecognizer = new TapGestureRecognizer();
			attTapRecognizer.Tapped += AddPhoto;
			attachButton.GestureRecognizers.Add(attTapRecognizer);

			// The whole attach area is shown or hidden by the model's Attach property.
			attachStack.SetBinding(IsVisibleProperty, "Attach");

			float navigationBarHeight = 0;
			// On Android with soft keys, the submit button's bottom margin equals the navigation
			// bar height so the bar does not cover it; without soft keys the margin stays zero.
			if (Device.RuntimePlatform == "Android")
			{
				if (DependencyService.Get<ICheckSoftKeys>().HasSoftKeys())
				{
					navigationBarHeight = DependencyService.Get<ICheckSoftKeys>().CalculateNavigationBarHeight();
					droidThickness = new Thickness(0, 0, 0, navigationBarHeight);
				}
				else
				{
					droidThickness = new Thickness(0, 0, 0, 0);
				}
			}

			btnSubmit = new TextButton()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End,
				labelTYpe = "postsubmit"
			};

			btnSubmit.SetDynamicResource(BackgroundColorProperty, "ButtonBackgroundColor");
			btnSubmit.SetDynamicResource(Button.TextColorProperty, "ButtonForegroundColor");
			btnSubmit.SetBinding(Button.TextProperty, "SubmitButton");
			btnSubmit.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
			btnSubmit.Clicked += BtnSubmit_Clicked;

			grid.Children.Add(new StackLayout
			{
				Margin = Device.OnPlatform(new Thickness(0, 0, 0, 0), droidThickness, new Thickness(0)),
				Children = { btnSubmit }
			}, 0, 1);

			// Read once when the page is built; the new-comment path uses it for name, initials
			// and avatar.
			myInfo = DependencyService.Get<IDBManager>().GetMyInfo();

			Content = new StackLayout { Children = { grid, } };
			Content.SetDynamicResource(BackgroundColorProperty, "backgroundColor");
		}

		void Editor_Focused(object sender, FocusEventArgs e)
		{
			DependencyService.Get<IKeyboardHelper>().OpenKeyboard();
		}

		protected override void OnAppearing()
		{
			// Caches the binding context and its feed item; the post-edit path in
			// BtnSubmit_Clicked reads postModel, so it relies on this running first.
			postModel = (PostPageModel)BindingContext;
			fbModel = postModel.feedModel;
			if (Device.RuntimePlatform == Device.iOS)
			{
				if (postModel.IsCommentUpdate || postModel.IsEditPost)
				{
					// For an edit on iOS, schedules one callback (returning false stops the timer)
					// that clears the editor and sets its current text back, making the editor
					// process the prefilled text again.
					Device.StartTimer(TimeSpan.FromTicks(500), () =>
					{
						var text = editor.Text;
						editor.Text = "";
						editor.Text = text;
						return false;
					});
				}
			}
		}

		protected override void OnDisappearing()
		{
			DependencyService.Get<IKeyboardHelper>().HideKeyboard();
		}

		/// <summary>
		/// Dispatches on the model flags in order: new comment, comment update (online only), post
		/// edit, then new post. Each branch returns when it handles the tap. Each try block
		/// dismisses the progress dialog on any exception and swallows it.
		/// </summary>
		private async void BtnSubmit_Clicked(object sender, EventArgs e)
		{
			try
			{
				PostPageModel model = (PostPageModel)BindingContext;
				// These flags are re-read from the binding context on every tap rather than taken
				// from the model cached in OnAppearing.
				IsComment = model.IsComment;
				fbModel = model.feedModel;
				IsCommentUpdate = model.IsCommentUpdate;

				if (IsComment)
				{
					if (CrossConnectivity.Current.IsConnected)
					{
						// IsNullOrWhiteSpace also covers null and empty, so text such as "   " is
						// rejected with the validation alert.
						if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
						{
							// On iOS a true IsPlaceHolder means the editor holds only its
							// placeholder, so the comment is treated as empty.
							if (Device.RuntimePlatform == Device.iOS && IsPlaceHolder)
							{
								await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
								return;
							}
							else
							{
								Device.BeginInvokeOnMainThread(() =>
								{
									DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("postingTxt"));
								});
								// The network call and the list updates run on a worker thread.
								// The comment count is read as a number from the first
								// space-separated token and rewritten one higher, so "3 Comments"
								// becomes the formatted text for 4.
								await Task.Run(async () =>
								{
									var resp = await DependencyService.Get<IFeedClient>().PostComments(fbModel.FirebaseId, FeedPostType.Comment.ToString(), editor.Text.ToString());
									var count = fbModel.CommentsCount.Split(' ');
									fbModel.CommentsCount = FeedHelper.GetCommentsCountFormatted(int.Parse(count[0]) + 1);
									// A null response still leaves the count raised, but no
									// comment row is added; the comment id is parsed from the
									// response string.
									if (resp != null)
									{
										model.CommentList.Add(new LikeCommentViewModel()
										{
											CommentId = int.Parse(resp.FeedPostCommentId),
											ParticipantImage = String.IsNullOrWhiteSpace(myInfo.IconUrl) ? "No_Profile.png" : myInfo.IconUrl,
											ParticipantName = myInfo.FirstName + " " + myInfo.LastName,
											Subtext = editor.Text,
											IsMyComment = true,
											Timestamp = DateTime.Now.GetTimeSinceLastPost(),
											ParticipantInitials = FeedHelper.GetParticipantNameInitials(null, null, myInfo),
											HasNoParticipantImage = string.IsNullOrWhiteSpace(myInfo.IconUrl)
										});
									}
								});

								// Opens a fresh single-post view over the same feed item and its
								// like and comment lists, then removes this page so Back skips the
								// editor.
								SinglePostPage fbSinglePost = new SinglePostPage
								{
									BindingContext = new SinglePostPageModel
									{
										Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
										OverrideBackButton = true,
										OverrideRightButton = (int)Enums.OverrideRightButton.NoIcon,
										Post = fbModel,
										LikeList = fbModel.LikeList,
										CommentList = fbModel.CommentList,
										LargeImageUrl = fbModel.LargeImage
									}
								};

								if (Device.RuntimePlatform == Device.iOS)
								{
									// On iOS the new page is also handed to the platform
									// navigation helper before it is pushed.
									DependencyService.Get<IHandleNavigationiOS>().PassContext(fbSinglePost);
								}
								await Navigation.PushAsync(fbSinglePost);
								Device.BeginInvokeOnMainThread(() =>
								{
									DependencyService.Get<IShowProgressDialog>().dissmissDialog();

								});

								Navigation.RemovePage(this);
							}
						}
						else
						{
							await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						}
					}
					else
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
						});
					}
					// Reached after a posted comment, after the empty-text alert and after the
					// offline toast alike; only the iOS placeholder case returns before it.
					DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("cmntposted_event"));
					return;
				}
				else if (IsCommentUpdate && CrossConnectivity.Current.IsConnected)
				{
					LikeCommentViewModel cmntModel = model.cmntModel;
					if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("UpdatingTxt"));
						});
						ResponseModel resp = null;
						await Task.Run(async () =>
						{
							// Sends the existing comment id with the new text; resp is captured
							// from the worker thread and checked after the await returns.
							resp = await DependencyService.Get<IFeedClient>().UpdateComments(cmntModel.CommentId.ToString(), FeedPostType.Comment.ToString(), editor.Text.ToString());
						});

						if (resp != null && !resp.ErrorOccured)
						{
							// Updates the comment model in place, so views bound to it show the
							// new text.
							cmntModel.Subtext = editor.Text;


							SinglePostPage fbSinglePost = new SinglePostPage
							{
								BindingContext = new SinglePostPageModel
								{
									Title = DependencyService.Get<ITranslationManager>().GetText("ViewPost"),
									OverrideBackButton = true,
									OverrideRightButton = (int)Enums.OverrideRightButton.NoIcon,
									Post = fbModel,
									LikeList = fbModel.LikeList,
									CommentList = fbModel.CommentList,
									LargeImageUrl = fbModel.LargeImage
								}
							};

							if (Device.RuntimePlatform == Device.iOS)
							{
								DependencyService.Get<IHandleNavigationiOS>().PassContext(fbSinglePost);
							}
							await Navigation.PushAsync(fbSinglePost);

							DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("cmntedited_event"));
							// The text was checked non-empty before the call and has not changed
							// since, so this path always dismisses the dialog and removes the
							// page.
							if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
							{
								Device.BeginInvokeOnMainThread(() =>
								{
									DependencyService.Get<IShowProgressDialog>().dissmissDialog();

								});
								Navigation.RemovePage(this);
							}
							else
							{
								Device.BeginInvokeOnMainThread(() =>
								{
									DependencyService.Get<IShowProgressDialog>().dissmissDialog();
								});
								await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
							}
						}
						else
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								DependencyService.Get<IShowProgressDialog>().dissmissDialog();
							});
							await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						}
					}
					else
					{
						await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
					}
					return;
				}
			}
			catch (Exception exc)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<IShowProgressDialog>().dissmissDialog();
				});
				return;
			}

			#region Editing Post logic
			try
			{
				// Uses postModel cached in OnAppearing rather than the current binding context.
				IsEditPost = postModel.IsEditPost;

				if (IsEditPost)
				{
					if (CrossConnectivity.Current.IsConnected)
					{
						if (!string.IsNullOrEmpty(editor.Text) && !string.IsNullOrWhiteSpace(editor.Text))
						{

							Device.BeginInvokeOnMainThread(() =>
							{
								DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("UpdatingTxt"));
							});
							await Task.Run(async () =>
							{
								// Sends the post's id with the Comment type name and the edited
								// text.
								var resp = await DependencyService.Get<IFeedClient>().EditFeedPost(fbModel.FirebaseId, FeedPostType.Comment.ToString(), editor.Text);

								if (resp != null && !resp.ErrorOccured)
								{
									// On success the feed item text is updated, then on the UI
									// thread a new activity feed page is pushed and this page
									// removed, leaving the feed on top.
									fbModel.PostText = editor.Text;
									Device.BeginInvokeOnMainThread(() =>
									{
										ActivityFeedPage activityFeedPage = new ActivityFeedPage
										{
											BindingContext = new ActivityFeedPageModel
											{
												Title = DependencyService.Get<ITranslationManager>().GetText("Slider_ActivityFeed"),
												OverrideBackButton = false,
												OverrideRightButton = (int)Enums.OverrideRightButton.BadgeCounter
											}
										};
										Navigation.PushAsync(activityFeedPage);
										DependencyService.Get<IShowProgressDialog>().dissmissDialog();
										Navigation.RemovePage(this);
										DependencyService.Get<IAccessibilityAnnouncement>().Announce(DependencyService.Get<ITranslationManager>().GetText("feededited_event"));
									});
								}
								else
								{
									Device.BeginInvokeOnMainThread(() =>
									{
										DependencyService.Get<IShowProgressDialog>().dissmissDialog();
									});
									await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ServerError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));

								}
							});
						}
						else
						{
							await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						}
					}
					else
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
						});
					}
					return;
				}
			}
			catch (Exception exc)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<IShowProgressDialog>().dissmissDialog();
				});
				return;
			}
			#endregion //endregion for handling edit post logic

			try
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					var postPageCntx = ((PostPageModel)BindingContext);
					// FeedHelper decides the post type from the text, the photo bytes and the
					// placeholder flag; anything reported as Invalid gets the feed validation
					// alert instead of an upload.
					var postType = RenleDex.Forms.Helpers.FeedHelper.GetFeedPostType(postPageCntx.EditText, imageBytes, IsPlaceHolder);

					if (postType != "Invalid")
					{
						// On iOS, placeholder text with no photo means nothing was entered, so the
						// validation alert is shown.
						if (Device.RuntimePlatform == Device.iOS && (IsPlaceHolder && imageBytes == null))
						{
							await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("CommentValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						}
						else
						{
							DependencyService.Get<IShowProgressDialog>().showDialog(DependencyService.Get<ITranslationManager>().GetText("postingTxt"));
							await Task.Run(async () =>
							{
								FeedPost fp = new FeedPost()
								{
									Id = 0,
									PostType = postType,
									Comment = postPageCntx.EditText,
									Photo = imageBytes
								};

								// On iOS placeholder text is dropped from the upload, leaving an
								// image-only post.
								if (Device.RuntimePlatform == Device.iOS && IsPlaceHolder)
								{
									fp.Comment = null;
								}

								// Flags extra compression from the raw size: 6,000,000 bytes gives
								// true, 4,000,000 gives false, and no photo gives false.
								if (imageBytes != null)
								{
									fp.DoMoreCompress = imageBytes.Length < maxImageSize ? false : true;
								}
								else
								{
									fp.DoMoreCompress = false;
								}
								// Queued on the UI thread while the upload below continues on the
								// worker thread: it broadcasts StartPosting, closes the dialog and
								// pops this page without waiting for the server. On iOS it also
								// hands the navigation helper a placeholder page carrying a fresh
								// activity feed model.
								Device.BeginInvokeOnMainThread(async() =>
								{
									MessagingCenter.Send<PostPage>(this, "StartPosting");

									DependencyService.Get<IShowProgressDialog>().dissmissDialog();
									await Navigation.PopAsync();

									if (Device.RuntimePlatform == Device.iOS)
									{
										var activityFeedPageModel = (new ActivityFeedPageModel
										{
											Title = DependencyService.Get<ITranslationManager>().GetText("Slider_ActivityFeed"),
											OverrideBackButton = false,
											OverrideRightButton = (int)Enums.OverrideRightButton.BadgeCounter
										});
										Page prevPg = new Page();
										prevPg.BindingContext = activityFeedPageModel;
										DependencyService.Get<IHandleNavigationiOS>().PassContext(prevPg);
									}
								});
								// resp stays null if CreateActivityFeedPost throws, and the
								// finally block still sends it. Subscribers to SubmitPostCompleted
								// therefore get called on success and on failure, and a null model
								// means the call did not return.
								BaseResponseModel resp = null;
								try
								{
								resp = await DependencyService.Get<IFeedClient>().CreateActivityFeedPost(fp);

								var eventid = DependencyService.Get<IUserSettingsManager>().GetEventId();
								// When gamification is on for the current event, points follow the
								// post type: text and image posts earn one award each, and an
								// image with a comment earns both. A reached threshold shows the
								// rewards toast on the UI thread.
								if (DependencyService.Get<IGamification>().GetIfGamificationEnabled(eventid))
								{
									if (fp.PostType.Equals("Comment"))
									{
										DependencyService.Get<IGamification>().SavePointsToDB((int)RenleDex.Forms.Helpers.GamificationConstants.PostText, eventid, string.Empty, true);
									}
									else if (fp.PostType.Equals("Image"))
									{
										DependencyService.Get<IGamification>().SavePointsToDB((int)RenleDex.Forms.Helpers.GamificationConstants.PostImage, eventid, string.Empty, true);
									}
									else if (fp.PostType.Equals("ImageWithComment"))
									{
										DependencyService.Get<IGamification>().SavePointsToDB((int)RenleDex.Forms.Helpers.GamificationConstants.PostText, eventid, string.Empty, true);
										DependencyService.Get<IGamification>().SavePointsToDB((int)RenleDex.Forms.Helpers.GamificationConstants.PostImage, eventid, string.Empty, true);
									}
									if (DependencyService.Get<IGamification>().IsAThresHoldAchieved(eventid))
									{
										Device.BeginInvokeOnMainThread(() =>
										{
											DependencyService.Get<IDisplayToastRewards>().DisplayRewardsToast();
										});
									}
								}
								}
								finally
								{
									MessagingCenter.Send<PostPage, BaseResponseModel>(this, "SubmitPostCompleted", resp);
								}
							});
						}
					}
					else
					{
						await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("FeedValidationMsg"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
					}
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						ShowToast(DependencyService.Get<ITranslationManager>().GetText("NoInternet"));
					});
				}

			}
			catch (Exception exc)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					DependencyService.Get<IShowProgressDialog>().dissmissDialog();
				});
			}
		}

		/// <summary>
		/// Shows a message as an alert and, on Android only, pops this page after the user closes
		/// it; the offline branches use it, so on Android the editor closes when there is no
		/// connection.
		/// </summary>
		private async void ShowToast(string text)  
		{
			try
			{
				await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", text, DependencyService.Get<ITranslationManager>().GetText("OkMessage"));

				if (Device.RuntimePlatform == Device.Android)
					await Navigation.PopAsync();
			}
			catch (Exception e)
			{
				throw;
			}
		}

		/// <summary>
		/// Copies the media stream into memory and disposes the MediaFile before returning, so
		/// callers must not use the file afterwards.
		/// </summary>
		public static byte[] ConvertToBytes(MediaFile input)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				input.GetStream().CopyTo(ms);
				input.Dispose();
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Lets the user pick a photo from the gallery or take one with the camera. For either
		/// source it checks the permissions, requests any that are missing, and opens the app
		/// settings if they are still refused. On success the bytes go to imageBytes and the
		/// preview is shown. Any other sheet result clears imageBytes.
		/// </summary>
		public async void AddPhoto(object sender, EventArgs e)
		{
			MediaFile mediaFile = null;
			string imageName = "";

			var action = await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomActionSheet(this, DependencyService.Get<ITranslationManager>().GetText("AddPhoto"), DependencyService.Get<ITranslationManager>().GetText("Cancel"), null, CONST_TAKE_PHOTO_BUTTON_TAKE_PHOTO, CONST_TAKE_PHOTO_BUTTON_FROM_GALLERY);

			if (action == DependencyService.Get<ITranslationManager>().GetText("ChooseGallery"))
			{
				var photosPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();
				var storagePermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

				// Permissions are requested only when a check fails, then checked again; a refusal
				// sends the user to the app settings with a platform-specific message instead of
				// continuing.
				if (photosPermissions != PermissionStatus.Granted || storagePermissions != PermissionStatus.Granted)
				{
					photosPermissions = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
					storagePermissions = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
				}
				if (photosPermissions != PermissionStatus.Granted || storagePermissions != PermissionStatus.Granted)
				{
					if (Device.RuntimePlatform == Device.iOS)
						DependencyService.Get<IDeviceInfo>().OpenAppSettings(DependencyService.Get<ITranslationManager>().GetText("PermissionPhotos"));
					else
						DependencyService.Get<IDeviceInfo>().OpenAppSettings(DependencyService.Get<ITranslationManager>().GetText("PermissionCameraAndStorage"));

					return;
				}

				if (!CrossMedia.Current.IsPickPhotoSupported)
				{
					await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("PhotoPermission"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
					return;
				}

				// On Android a progress dialog stays up during picking. It is dismissed by
				// ShowAttachedPhotoOnPage on success, by the size-error branch, or when no file
				// comes back.
				if (Device.RuntimePlatform == Device.Android)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						DependencyService.Get<IShowProgressDialog>().showDialog("");
					});
				}
				// Picker exceptions are swallowed and leave mediaFile null, which takes the
				// no-file branch below.
				try
				{
					if (Device.RuntimePlatform == Device.iOS)
						mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { CompressionQuality = 30, PhotoSize = PhotoSize.Large, SaveMetaData = false });
					else
						mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions() { CompressionQuality = 30, PhotoSize = PhotoSize.Large });
				}
				catch (Exception ex)
				{
				}

				if (mediaFile != null)
				{
					try
					{
						imageBytes = ConvertToBytes(mediaFile);
						// Accepts 1 to 20,000,000 bytes; an empty or larger file clears imageBytes
						// and shows the size error.
						if (imageBytes.Length != 0 && imageBytes.Length <= maxSizeAllowed)
						{
							ShowAttachedPhotoOnPage();
						}
						else
						{
							imageBytes = null;
							await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ImageSizeError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
							if (Device.RuntimePlatform == Device.Android)
							{
								Device.BeginInvokeOnMainThread(() =>
								{
									DependencyService.Get<IShowProgressDialog>().dissmissDialog();
								});
							}
						}
					}
					catch (Exception ex)
					{

					}
				}
				else
				{
					if (Device.RuntimePlatform == Device.Android)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							DependencyService.Get<IShowProgressDialog>().dissmissDialog();
						});
					}
					return;
				}
			}
			else if (action == DependencyService.Get<ITranslationManager>().GetText("TakePhoto"))
			{
				var cameraPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
				var storagePermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
				var photosPermissions = await CrossPermissions.Current.CheckPermissionStatusAsync<PhotosPermission>();

				if (cameraPermissions != PermissionStatus.Granted || storagePermissions != PermissionStatus.Granted || photosPermissions != PermissionStatus.Granted)
				{
					photosPermissions = await CrossPermissions.Current.RequestPermissionAsync<PhotosPermission>();
					storagePermissions = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
					cameraPermissions = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
				}

				if (cameraPermissions != PermissionStatus.Granted || storagePermissions != PermissionStatus.Granted || photosPermissions != PermissionStatus.Granted)
				{
					if (Device.RuntimePlatform == Device.iOS)
						DependencyService.Get<IDeviceInfo>().OpenAppSettings(DependencyService.Get<ITranslationManager>().GetText("PermissionPhotos"));
					else
						DependencyService.Get<IDeviceInfo>().OpenAppSettings(DependencyService.Get<ITranslationManager>().GetText("PermissionCameraAndStorage"));

					return;
				}

				// The camera availability check runs only when Initialize succeeds; if it returns
				// false the code goes straight to TakePhotoAsync.
				if (await CrossMedia.Current.Initialize())
				{
					if (!CrossMedia.Current.IsTakePhotoSupported || !CrossMedia.Current.IsCameraAvailable)
					{
						await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("NoCameraError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
						return;
					}
				}
				try
				{
					if (Device.RuntimePlatform == Device.Android)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							DependencyService.Get<IShowProgressDialog>().showDialog(""); 
						});
					}
					try
					{
						// Both platforms pass the same camera options: rear camera, save to album
						// in the feed folder, large size and 30 quality without metadata.
						if (Device.RuntimePlatform == Device.iOS)
							mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { DefaultCamera = CameraDevice.Rear, SaveToAlbum = true, Directory = CONST_TAKE_PHOTO_FOLDER_NAME, Name = imageName, PhotoSize = PhotoSize.Large, CompressionQuality = 30, SaveMetaData = false });
						else
							mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { DefaultCamera = CameraDevice.Rear, SaveToAlbum = true, Directory = CONST_TAKE_PHOTO_FOLDER_NAME, Name = imageName, PhotoSize = PhotoSize.Large, CompressionQuality = 30, SaveMetaData = false });
					}
					catch (Exception ex)
					{
					}

					if (mediaFile != null)
					{
						try
						{
							imageBytes = ConvertToBytes(mediaFile);
							if (imageBytes.Length != 0 && imageBytes.Length <= maxSizeAllowed)
							{
								ShowAttachedPhotoOnPage();
							}
							else
							{
								imageBytes = null;
								await RenleDex.Forms.Helpers.PopUpHelper.DisplayCustomAlert(this, "", DependencyService.Get<ITranslationManager>().GetText("ImageSizeError"), DependencyService.Get<ITranslationManager>().GetText("OkMessage"));
								// Unlike the gallery path, this dismissal runs on every platform.
								Device.BeginInvokeOnMainThread(() =>
								{
									DependencyService.Get<IShowProgressDialog>().dissmissDialog();
								});
								return;
							}
						}
						catch (Exception ex)
						{
							
						}
					}
					else
					{
						if (Device.RuntimePlatform == Device.Android)
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								DependencyService.Get<IShowProgressDialog>().dissmissDialog();
							});
						}
						return;
					}
					// imageName is assigned only after the photo has been taken; the camera call
					// above received its initial empty value.
					imageName = String.Format("img_{0}.png", DateTime.UtcNow.ToString("yyyyMMddhhmmss"));
				}
				catch (Exception ex)
				{
				}
			}
			else
			{
				imageBytes = null;
			}
		}

		/// <summary>
		/// Replaces the attach button at index 1 with a preview stack holding a remove icon and the
		/// photo, and removes the button's only tap recognizer. RemovePhoto adds a new one when it
		/// restores the button, so taps are not handled twice.
		/// </summary>
		private void ShowAttachedPhotoOnPage()
		{
			try
			{
				attachStack.Children.RemoveAt(1);
				attachButton.GestureRecognizers.RemoveAt(0);

				var attachDisplay = new FontAwesomeLabel { Text = "\uf057", FontSize = 40, HorizontalOptions = LayoutOptions.End };
				attachDisplay.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

				var attRemTapRecognizer = new TapGestureRecognizer();
				attRemTapRecognizer.Tapped += RemovePhoto;
				attachDisplay.GestureRecognizers.Add(attRemTapRecognizer);
				attachImage = new CachedImage();
				// The stream factory reads the imageBytes field each time it is called, not a copy
				// taken here.
				attachImage.Source = ImageSource.FromStream(() => new MemoryStream(imageBytes));
				attachImage.DownsampleToViewSize = true;

				var stackLayout = new StackLayout();
				stackLayout.Orientation = StackOrientation.Vertical;
				stackLayout.Children.Add(attachDisplay);
				stackLayout.Children.Add(attachImage);
				attachStack.Children.Add(stackLayout);


				// Closes the progress dialog that AddPhoto opened on Android before picking.
				if (Device.RuntimePlatform == Device.Android)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						DependencyService.Get<IShowProgressDialog>().dissmissDialog();
					});
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Reverses ShowAttachedPhotoOnPage: removes the preview at index 1, clears the bytes,
		/// restores the attach button and gives it a new tap recognizer for AddPhoto.
		/// </summary>
		private void RemovePhoto(object sender, EventArgs e)
		{
			try
			{
				attachStack.Children.RemoveAt(1);
				imageBytes = null;
				attachStack.Children.Add(attachButton);
				var attTapRecognizer = new TapGestureRecognizer();
				attTapRecognizer.Tapped += AddPhoto;
				attachButton.GestureRecognizers.Add(attTapRecognizer);

			}
			catch (Exception ex)
			{
			}
		}
	}
}
