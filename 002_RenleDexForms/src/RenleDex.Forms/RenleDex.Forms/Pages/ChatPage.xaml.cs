/*
 * Shows a one-to-one chat conversation. The constructor builds the message list, a text entry with
 * a tappable send icon and a status line in code, and subscribes to messaging-center events for
 * incoming messages and keyboard changes. OnAppearing reads the partner from the ChatPageModel
 * binding context and loads the stored messages from the local chat database into _list. Each new
 * message, whether received through ShowMessage or typed and sent from the tap handler, is added
 * to _list, and SortChatList then rebuilds the date-grouped collection that the list view shows.
 * Sending posts to the chat API on a background task and, on success, saves a local copy under a
 * freshly generated key. Focus changes animate the input area by the keyboard height, and
 * OnDisappearing marks the conversation read and removes the handlers that OnAppearing added.
 */
using EventApp.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RenleDex.Forms.Models;
using RenleDex.Forms.ViewModels;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.PageModels;
using System.Threading.Tasks;
using RenleDex.Forms.Controls;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;


namespace RenleDex.Forms.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : TemplatedBasePage
    {
        #region Constants

        /// <summary>
        /// Flat, ungrouped store of the messages on screen. The list view shows groupedlist, not
        /// this collection, so every change here is followed by SortChatList and a reassignment of
        /// messageList.ItemsSource.
        /// </summary>
        private ObservableCollection<ChatMessageViewModel> _list = new ObservableCollection<ChatMessageViewModel>();

        #endregion

        /// <summary>
        /// Local user's own participant record, read once in the constructor. Its participantId
        /// sets IsMine and is the sender id of saved outgoing messages.
        /// </summary>
        private ParticipantInfo myInfo;

        /// <summary>
        /// Id of the other participant, set in OnAppearing from ChatPageModel.ChatParticipantId. It
        /// selects which stored messages are loaded and which incoming messages ShowMessage
        /// accepts.
        /// </summary>
        private int _chatParticipantId;

        private string _chatParticipantName;
        private ContentView sendFrame;
        private FontAwesomeLabel send;
        private TextLabel statusLine;
        public Entry inputBox;
        private StackLayout inputContainer;
        /// <summary>
        /// Messages grouped by local calendar day. SortChatList replaces this collection as a whole
        /// rather than updating it in place.
        /// </summary>
        ObservableCollection<Grouping<string, ChatMessageViewModel>> groupedlist;

        int height;
        ListView messageList;
        /// <summary>
        /// Running sum of the RenderHeight of each cell that CreateMessageCell builds, reset to
        /// zero in OnAppearing.
        /// </summary>
        double renderedListHeight = 0;
        int messageListHeight;
        /// <summary>
        /// Bottom padding of the page content on Android: 45 units when the device has on-screen
        /// soft keys, zero otherwise.
        /// </summary>
        Thickness droidThickness;

        public ChatPage()
        {
            InitializeComponent();

            // Incoming chat messages arrive through the messaging center and are marshalled to the
            // main thread before ShowMessage touches _list and the list view.
            MessagingCenter.Subscribe<ChatLib.ChatMessage>(this, "ChatMessage", (message) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowMessage(message.FrPId, message.FrPNameDen, message.Msg, message.Time, message.Key);
                });
            });

            #region NetRegion

            // Clears the keyboard offset that the base page applies through its KeyboardHeight
            // property.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "KeyboardReset", (message) =>
            {
                KeyboardHeight = new Thickness(0);
            });

            // Re-runs the margin lift of the input area. inputBox_Refocus animates inputContainer,
            // which exists only once this constructor has finished.
            MessagingCenter.Subscribe<ChatStartMessage>(this, "KeyboardNotification", (message) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    inputBox_Refocus();
                });
            });

            #endregion

            SetDynamicResource(BackgroundColorProperty, "backgroundColor");
            // Title and right button are bound to the binding context, which OnAppearing expects
            // to be a ChatPageModel.
            this.SetBinding(Page.TitleProperty, new Binding("Title"));
            this.SetBinding(TemplatedBasePage.RightButtonProperty, new Binding("RightButton"));

            myInfo = DependencyService.Get<IDBManager>().GetMyInfo();

            // KeyboardFlags.All turns on sentence capitalisation, spellcheck and suggestions for
            // the custom ChatEntry.
            inputBox = new ChatEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = DependencyService.Get<ITranslationManager>().GetText("TypeMessageHerePlaceholder"),
                HeightRequest = 30,
                Keyboard = Keyboard.Create(KeyboardFlags.All)
            };

            if (Device.RuntimePlatform == "Android")
            {
                inputBox.Margin = new Thickness(5, 0, 0, 5);
                inputBox.PlaceholderColor = Color.Black;
            }

            inputBox.SetDynamicResource(VisualElement.BackgroundColorProperty, "backgroundColor");
            inputBox.SetDynamicResource(Entry.TextColorProperty, "TextPrimaryColor");
            // The accessibility name reuses the placeholder text, so screen readers announce the
            // same prompt that sighted users see.
            inputBox.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            inputBox.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("TypeMessageHerePlaceholder"));
            height = DependencyService.Get<IDeviceInfo>().GetHeight();

            // The focus handlers move the input area above the on-screen keyboard and scroll the
            // last message back into view.
            inputBox.Focused += inputBox_Focused;
            inputBox.Unfocused += inputBox_Unfocused;
            // BindingContext points at the entry, so any binding on the send label resolves
            // against inputBox.
            send = new FontAwesomeLabel
            {
                Text = "\uf1d8", //fa-paper-plane
                BindingContext = inputBox,
                TextColor = Color.Black,
                FontSize = 30,
                WidthRequest=30,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            if (Device.RuntimePlatform == "Android")
            {
                send.Margin = new Thickness(0, 0, 0, 2);
            }

            send.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
            // On iOS the translated label becomes the accessibility name; on other platforms it is
            // set as the AutomationId instead.
            if (Device.RuntimePlatform != "iOS")
            {
                send.AutomationId = DependencyService.Get<ITranslationManager>().GetText("sendmsg_label");
            }
            else
            {
                send.SetValue(AutomationProperties.NameProperty, DependencyService.Get<ITranslationManager>().GetText("sendmsg_label"));
            }

            send.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            // The padded ContentView wraps the label, and the tap gesture attached to it below
            // responds over that larger area.
            sendFrame = new ContentView
            {
                Content = send,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(5)
            };

            sendFrame.SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            var gestureRecognizer = new TapGestureRecognizer();

            // When offline, the handler only reveals the status line. When online, it offers to
            // reconnect if the chat connection is not initialised. Independently of that prompt,
            // non-blank text is posted in the background and shown on screen at once.
            gestureRecognizer.Tapped += (s, e) =>
            {

                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!DependencyService.Get<IChatHelper>().getIsChatInitialized())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Choosing Connect broadcasts ChatStartMessage, the same signal that
                            // OnAppearing and OnConnectivityChanged send.
                            if (await PopUpHelper.DisplayCustomAlert(this, "Alert", "Chat is not connected.", "Connect", "Cancel"))
                            {
                                MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
                            }
                        });
                    }

                    // Blank or whitespace-only text is not sent, and the entry is left as it is.
                    if (string.IsNullOrWhiteSpace(inputBox.Text))
                        return;
                    // The DTO captures the text and the current UTC time here, because the entry
                    // is cleared below before the background task runs.
                    var cmDTO = new ChatMessageDTO { ToPId = _chatParticipantId, Msg = inputBox.Text, Time = DateTime.UtcNow, ClientGuid = DependencyService.Get<IChatHelper>().getClientGuid() };

                    // StartNew with an async lambda is not awaited here, so the bubble below is
                    // added immediately, whatever the outcome of the post.
                    Task.Factory.StartNew(async () =>
                    {
                    try
                    {
                        var token = DependencyService.Get<IUserSettingsManager>().GetMyAuthToken();
                        var response = await DependencyService.Get<IChatAPIClient>().PostChatMessage(token, cmDTO);

                        // On success the message is stored locally, so it is present when
                        // OnAppearing reloads the conversation.
                        if (response.Success)
                        {
                            var chatMessage = new Models.ChatMessage { FromPId = myInfo.participantId, ToPId = cmDTO.ToPId, Timestamp = cmDTO.Time, Body = cmDTO.Msg,  };
                            string key;
                            // Draws random keys from 1 to Int32.MaxValue - 1 (the upper bound of
                            // Next is exclusive) until MessageExistsInChat reports the key as
                            // unused, so the saved row gets a key no other stored message has.
                            do
                            {
                                Random random = new Random();
                                key =  random.Next(1,Int32.MaxValue).ToString();
                                chatMessage.Key = key;
                            } while (DependencyService.Get<IChatSQLClient>().MessageExistsInChat(key));
                            DependencyService.Get<IChatSQLClient>().SaveMessage(chatMessage);
                        }
                        else if ("NotAllowed".Equals(response.ErrorMessage))
                        {                        
                            // A NotAllowed error from the server is shown as a translated notice;
                            // after it is dismissed, ShowToast leaves the page.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowToast(DependencyService.Get<ITranslationManager>().GetText("SendNotAllowed"));
                            });     
                        }
                        
                        else
                        {
                            // Any other failed response, or an exception from the call, shows
                            // "Message not sent." through ShowSendFailed, which moves to the UI
                            // thread itself.
                            ShowSendFailed();
                        }
                    }
                    catch (Exception)
                    {
                        ShowSendFailed();
                    }
                    });
                    // The message is added as the user's own, without a Key, before the post
                    // completes.
                    _list.Add(new ChatMessageViewModel
                    {
                        Text = cmDTO.Msg,
                        Timestamp = cmDTO.Time.ToLocalTime(),
                        AuthorName = "Test",
                        IsMine = true
                    });

                    // Regrouping and reassigning ItemsSource is how the list view picks up the new
                    // item. The list then jumps without animation to the entry just added.
                    SortChatList();
                    messageList.ItemsSource = groupedlist;
                    messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
                    // Clearing the entry does not affect the send, because cmDTO already holds the
                    // text.
                    inputBox.Text = "";

                }
                else
                {
                    // An offline tap keeps the text in the entry and only reveals the status line.
                    statusLine.Text = "No internet.";
                    statusLine.IsVisible = true;
                }

            };
            sendFrame.GestureRecognizers.Add(gestureRecognizer);

            // On Android the list gets a fixed height of 85 percent of the device height, e.g.
            // (int)(800 * 0.85) = 680, leaving room for the input row. Elsewhere it requests the
            // full height, fills the space, uses uneven rows and shows iOS-style grouped headers.
            if (Device.RuntimePlatform == "Android")
            {
                messageListHeight = (int)(DependencyService.Get<IDeviceInfo>().GetHeight() * 0.85);
                messageList = new ChatListView { VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = messageListHeight, SeparatorVisibility = SeparatorVisibility.None, ItemTemplate = new DataTemplate(CreateMessageCell), GroupDisplayBinding = new Binding("Key"), IsGroupingEnabled = true, GroupHeaderTemplate = new DataTemplate(typeof(HeaderCell)) };

            }
            else
            {
                messageListHeight = DependencyService.Get<IDeviceInfo>().GetHeight();
                messageList = new ChatListView { VerticalOptions = LayoutOptions.FillAndExpand, HeightRequest = messageListHeight, ItemTemplate = new DataTemplate(CreateMessageCell), GroupDisplayBinding = new Binding("Key"), IsGroupingEnabled = true, GroupHeaderTemplate = new DataTemplate(typeof(HeaderCell)), HasUnevenRows=true };
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.SetGroupHeaderStyle(messageList, Xamarin.Forms.PlatformConfiguration.iOSSpecific.GroupHeaderStyle.Grouped);
                messageList.SetBinding(ChatListView.ItemsSourceProperty, new Binding("Events"));

            }
            // The status line starts visible only if the device is offline at construction. Later
            // changes come from OnConnectivityChanged, ShowSendFailed and the send handler.
            statusLine = new TextLabel { Text = "No internet.", labelTYpe="nointernet"};
            statusLine.IsVisible = !CrossConnectivity.Current.IsConnected;
            statusLine.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");
            inputContainer = new StackLayout
            {
                Children = { inputBox, sendFrame },
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, Device.OnPlatform(0, 0, 0), 0, 0)
            };

            droidThickness = new Thickness(0,0,0,0);
            if (Device.RuntimePlatform == "Android")
            {
                bool hasSoftKeys = DependencyService.Get<ICheckSoftKeys>().HasSoftKeys();
                if (hasSoftKeys)
                {
                    droidThickness = new Thickness(0, 0, 0, 45);
                }
                else
                {
                    droidThickness = new Thickness(0, 0, 0, 0);
                }
            }

            // The status line is on top, the message list in the middle and the input row at the
            // bottom. iOS gets 6 units of padding on every side, Android the soft-key padding, and
            // other platforms none.
            Content = new StackLayout
            {
                Children = { statusLine, messageList, inputContainer },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = Device.OnPlatform( new Thickness(6, 6, 6, 6), droidThickness, new Thickness(0)),
            };

            Content.SetDynamicResource(BackgroundColorProperty, "backroundColor");
        }

        /// <summary>
        /// Orders all messages by local timestamp and groups them by calendar day, keyed by a
        /// weekday, day and month label that the list shows as the group header. OrderBy is stable,
        /// so messages with equal timestamps keep their insertion order. GroupBy keeps groups in
        /// order of first appearance, so the oldest day comes first.
        /// </summary>
        private void SortChatList()
        {
            var groups = _list.OrderBy(mylist => mylist.Timestamp).GroupBy(mylist => mylist.Timestamp.Date.ToString("dddd, dd MMMM")).Select(listviewgroup => new Grouping<string, ChatMessageViewModel>(listviewgroup.Key, listviewgroup));
            groupedlist = new ObservableCollection<Grouping<string, ChatMessageViewModel>>(groups);
        }

        /// <summary>
        /// Can be called from the background send task, which is why it hops to the main thread
        /// before touching the label.
        /// </summary>
        private void ShowSendFailed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                statusLine.Text = "Message not sent.";
                statusLine.IsVisible = true;
            });
        }

        /// <summary>
        /// Disables the send label and shows the status line while offline; on reconnect it hides
        /// the line and broadcasts ChatStartMessage. It is attached in OnAppearing and detached in
        /// OnDisappearing.
        /// </summary>
        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            this.statusLine.IsVisible = !args.IsConnected;
            this.send.IsEnabled = args.IsConnected;
            if (args.IsConnected)
            {
                MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "ChatStartMessage");
            }
            else
            {
                this.statusLine.Text = "No internet.";
                this.statusLine.IsVisible = !args.IsConnected;
            }
        }

        /// <summary>
        /// On iOS this eases the input container's bottom margin from keyboard height minus 2 down
        /// to 0 over 50 ms, e.g. from 298 to 0 for a 300-unit keyboard. Only the iOS branch commits
        /// its animation, so on other platforms the handler only rescrolls.
        /// </summary>
        void inputBox_Unfocused(object sender, FocusEventArgs e)
        {
            int keyboardHeigth = DependencyService.Get<IDeviceInfo>().GetKeyboardHeight();

            Animation animation;

            if (Device.RuntimePlatform != Device.iOS)
            {
                animation = new Animation(x => KeyboardHeight = new Thickness(0, x - 2, 0, 0),
                                                        keyboardHeigth, 0);
            }
            else
            {
                animation = new Animation(x => inputContainer.Margin = new Thickness(0, 0, 0, x - 2),
                                                        keyboardHeigth, 2);
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                animation.Commit(this, "KeyboardHeightAnimation", 16, 50U, Easing.SinIn);
            }

            // After a 200 ms delay the list scrolls back to the last entry in _list. The check
            // skips an empty list, where indexing _list[_list.Count - 1] would throw.
            if (_list.Count != 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(200);
                    messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
                });
            }
        }

        /// <summary>
        /// Asks the platform helper to open the keyboard. On iOS it then lifts the input container
        /// by easing its bottom margin from 0 to keyboard height minus 2 over 30 ms, e.g. 0 to 298
        /// for a 300-unit keyboard, and rescrolls after 200 ms.
        /// </summary>
        async void inputBox_Focused(object sender, FocusEventArgs e)
        {

            DependencyService.Get<IKeyboardHelper>().OpenKeyboard();
            await Task.Factory.StartNew(() =>
            {
                int keyboardHeigth = DependencyService.Get<IDeviceInfo>().GetKeyboardHeight();
                Animation animation;

                if (Device.RuntimePlatform != Device.iOS)
                {
                    animation = new Animation(x => KeyboardHeight = new Thickness(0, x - 2, 0, 0),
                                        2, keyboardHeigth);
                }
                else
                {
                    animation = new Animation(x => inputContainer.Margin = new Thickness(0, 0, 0, x - 2),
                                        2, keyboardHeigth);
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    animation.Commit(this, "KeyboardHeightAnimation", 16, 30U, Easing.SinIn);
                }

                if (_list.Count != 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(200);
                        messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
                    });
                }
            });
        }

        /// <summary>
        /// Applies the same lift as the iOS branch of inputBox_Focused, but unconditionally,
        /// triggered by the KeyboardNotification message instead of a focus event.
        /// </summary>
        async void inputBox_Refocus()
        {
            await Task.Factory.StartNew(() =>
            {
                int keyboardHeigth = DependencyService.Get<IDeviceInfo>().GetKeyboardHeight();

                Animation animation;
                animation = new Animation(x => inputContainer.Margin = new Thickness(0, 0, 0, x - 2),
                                        2, keyboardHeigth);

                animation.Commit(this, "KeyboardHeightAnimation", 16, 30U, Easing.SinIn);

                if (_list.Count != 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(200);
                        messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
                    });
                }
            });
        }

        /// <summary>
        /// Accepts a message only if it comes from the current chat partner or from the local user,
        /// so messages for other conversations are dropped. A key already present in _list is
        /// ignored, which stops the same message from being shown twice. The local user's own
        /// messages are flagged IsMine, and both kinds are shown in local time.
        /// </summary>
        public void ShowMessage(int fromPId, string authorName, string text, DateTime timestamp, string key)
        {
            if (fromPId == _chatParticipantId)
            {
                if (_list.Any(x => x.Key == key))
                    return;
                _list.Add(new ChatMessageViewModel
                {
                    AuthorName = authorName,
                    Text = text,
                    Timestamp = timestamp.ToLocalTime(),
                    Key = key
                });

                SortChatList();
                
                messageList.ItemsSource = groupedlist;
                messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
            }
            else if (fromPId == myInfo.participantId)
            {
                if (_list.Any(x => x.Key == key))
                    return;

                _list.Add(new ChatMessageViewModel
                {
                    IsMine = true,
                    AuthorName = authorName,
                    Text = text,
                    Timestamp = timestamp.ToLocalTime(),
                    Key = key
                });

                SortChatList();

                messageList.ItemsSource = groupedlist;

                messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
            }
        }
        /// <summary>
        /// Builds each row for the item template: a MessageViewCell around a horizontal
        /// StackLayout, with the cell's RenderHeight added to renderedListHeight.
        /// </summary>
        private Cell CreateMessageCell()
        {

            #region GeneralTest

            var messageTemplate = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            #endregion

            var view = new MessageViewCell{

                View = messageTemplate,

            };


            if (Device.RuntimePlatform == "Android")
            {
                renderedListHeight = renderedListHeight + view.RenderHeight;
            }
            else
            {
                renderedListHeight = renderedListHeight + view.RenderHeight;
            }

            return view;
        }

    /// <summary>
    /// Runs on every appearance. It makes sure a ChatMainPage sits below this page, reloads the
    /// conversation from the local database, and shows it grouped by day and scrolled to the end.
    /// It then wires the block, connectivity and keyboard handlers and broadcasts ChatStartMessage.
    /// </summary>
    protected override void OnAppearing ()
		{
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IDeviceInfo>().ChatPageOpenStatus = true;
                // The chat helper's APN push flag is reset once the chat page has been reached.
                if (DependencyService.Get<IChatHelper>().getIsComeFromAPNPush()) DependencyService.Get<IChatHelper>().setIsComeFromAPNPush(false);
            }
            // When this page is the only one on the navigation stack, a ChatMainPage is inserted
            // beneath it, so going back lands on that page.
            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count == 1)
            {
                var pageModel = new BasePageModel { Title = DependencyService.Get<ITranslationManager>().GetText("Messaging"), OverrideBackButton = false, OverrideRightButton = (int)RightButtonDisplay.NoIcon };
                var chatMainPage = new ChatMainPage
                {
                    BindingContext = pageModel
                };
                Navigation.InsertPageBefore(chatMainPage, this);
            }

            renderedListHeight = 0;
			// BindingContext must be a ChatPageModel here; any other context leaves pm null, and
			// the next line throws.
			var pm = BindingContext as ChatPageModel;

			_chatParticipantId = pm.ChatParticipantId;
			_chatParticipantName = pm.Title;
			// Clearing first means that reappearing rebuilds the list from the database instead of
			// appending duplicates. Stored rows are loaded without a Key, and each gets the
			// partner's name as author.
			_list.Clear();
			var chatList = DependencyService.Get<IChatSQLClient>().GetMessagesByParticipantId(_chatParticipantId);

			foreach (var chatMessage in chatList)
			{
				_list.Add(new ChatMessageViewModel
				{
					Text = chatMessage.Body,
					Timestamp = chatMessage.Timestamp.ToLocalTime(),
					AuthorName = _chatParticipantName,
					IsMine = chatMessage.FromPId == myInfo.participantId
				});
			}

            SortChatList();

            #region Android Region

            if (Device.RuntimePlatform == "Android")
            {
                messageList.ItemsSource = groupedlist;
            }

            #endregion

            #region Others

            if (Device.RuntimePlatform != "Android")
            {
                messageList.ItemsSource = groupedlist;
            }

            #endregion

            // On UWP the scroll waits 300 ms plus 10.3 ms per day group before running on the main
            // thread, e.g. 300 + (int)(5 * 10.3) = 351 ms for five groups. Other platforms scroll
            // at once.
            if (groupedlist.Count != 0)
            {
                if (Device.RuntimePlatform == Device.UWP)
                {
                    Task.Factory.StartNew(async () =>
                   {
                       await Task.Delay(300 + (int)(groupedlist.Count * 10.3));
                       Device.BeginInvokeOnMainThread(() =>
                           {
                               messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
                           });
                   });
                }
                else
                {
                    messageList.ScrollTo(_list[_list.Count - 1], ScrollToPosition.End, false);
                }
            }

            #region NetRegion

            // Subscribed on each appearance and unsubscribed in OnDisappearing, so BlockController
            // receives block requests only while the page is shown.
            MessagingCenter.Subscribe<BlockParticipantMessage>(this, "BlockParticipantMessage", (message) =>
            {
                BlockController(message.value);
            });

            var startMessage = new ChatStartMessage();
            // Removing the handler before adding it keeps a single ConnectivityChanged handler,
            // even if OnAppearing runs twice without OnDisappearing in between.
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;

            MessagingCenter.Send<ChatStartMessage>(startMessage, "ChatStartMessage");
            #endregion

            #region Keyboard Handlers
            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IKeyboardHelper>().AddKeyboardNotification();
            }
            #endregion
        }

		/// <summary>
		/// Acts on the current right-button state: Default blocks the partner, BlockedFromChat
		/// unblocks them, and NoIcon does nothing. Only after the server reports success are the
		/// local database updated, the right button switched to the opposite state and a notice
		/// shown; a failed response changes nothing.
		/// </summary>
		private async void BlockController(int value)
		{
			if (value == (int)RightButtonDisplay.NoIcon) return;
			string token = DependencyService.Get<IUserSettingsManager>().GetMyAuthToken();

			int participantId = ((ChatPageModel)this.BindingContext).ChatParticipantId;

			if (value == (int)RightButtonDisplay.Default)
			{
				var response = await DependencyService.Get<IChatAPIClient>().BlockParticipant(token, participantId);
				if (response.Success)
				{
					DependencyService.Get<IChatSQLClient>().BlockChatParticipant(participantId);
					this.OverrideRightButton = (int)RightButtonDisplay.BlockedFromChat;
					Device.BeginInvokeOnMainThread(() =>
					{
						ShowToast(DependencyService.Get<ITranslationManager>().GetText("UserBlockedFromChat"));
					});
				}
			}
			else if (value == (int)RightButtonDisplay.BlockedFromChat)
			{
				var response = await DependencyService.Get<IChatAPIClient>().UnblockParticipant(token, participantId);
				if (response.Success)
				{
					DependencyService.Get<IChatSQLClient>().UnblockChatParticipant(participantId);
					this.OverrideRightButton = (int)RightButtonDisplay.Default;
					Device.BeginInvokeOnMainThread(() =>
					{
						ShowToast(DependencyService.Get<ITranslationManager>().GetText("UserUnblockedFromChat"));
					});
				}
			}
		}

		/// <summary>
		/// Waits for OK on the custom alert, then leaves the chat: on iOS the settings manager
		/// opens the chat main page, and elsewhere this page is popped from navigation.
		/// </summary>
		private async void ShowToast(string text)
		{
            
            await PopUpHelper.DisplayCustomAlert(this, "", text, "OK");

            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IUserSettingsManager>().OpenChatMainPage();
                return;
            }

            await Navigation.PopAsync();
		}

        /// <summary>
        /// Does the same read-marking and cleanup as OnDisappearing, except for detaching the
        /// connectivity handler. It records the last-read time for this partner, broadcasts
        /// UnreadMessageCounter and drops the block subscription. Off iOS it refreshes a
        /// ChatMainPage found on top of the navigation stack; on iOS it removes the keyboard
        /// notifications.
        /// </summary>
        public void MakeCHatReadStatus()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IDeviceInfo>().ChatPageOpenStatus = false;
            }

            DependencyService.Get<IChatSQLClient>().ChangeLastMessageRead(_chatParticipantId, DateTime.Now.ToLocalTime());

            MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "UnreadMessageCounter");

            MessagingCenter.Unsubscribe<BlockParticipantMessage>(this, "BlockParticipantMessage");

            if (Device.RuntimePlatform != Device.iOS)
            {
                ChatMainPage chatMain = NavStack.GetNavigationStackTop() as ChatMainPage;
                if (chatMain != null) chatMain.OnAppearingCustom();
            }

            #region Keyboard Handlers
            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IKeyboardHelper>().RemoveKeyboardNotification();
            }
            #endregion
        }

        /// <summary>
        /// Undoes OnAppearing's subscriptions and records the conversation as read up to now,
        /// before broadcasting UnreadMessageCounter.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<IDeviceInfo>().ChatPageOpenStatus = false;
            }

            DependencyService.Get<IChatSQLClient>().ChangeLastMessageRead(_chatParticipantId, DateTime.Now.ToLocalTime());
            MessagingCenter.Send<ChatStartMessage>(new ChatStartMessage(), "UnreadMessageCounter");

            MessagingCenter.Unsubscribe<BlockParticipantMessage>(this, "BlockParticipantMessage");

            if (Device.RuntimePlatform != Device.iOS)
            {
                // Off iOS, a ChatMainPage found at the top of the stack is refreshed through
                // OnAppearingCustom.
                ChatMainPage chatMain = NavStack.GetNavigationStackTop() as ChatMainPage;
                if (chatMain != null) chatMain.OnAppearingCustom();
            }

            #region Keyboard Handlers
            if (Device.RuntimePlatform == "iOS")
            {
                DependencyService.Get<IKeyboardHelper>().RemoveKeyboardNotification();
            }
            #endregion
        }

        /// <summary>
        /// Shows the translated SendNotAllowed notice through ShowToast, which then leaves the
        /// page.
        /// </summary>
        void alertMessage()
        {
            ShowToast(DependencyService.Get<ITranslationManager>().GetText("SendNotAllowed"));
        }
    }
}
