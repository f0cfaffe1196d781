using System.Collections.ObjectModel;
using System.Linq;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.ViewModels;
using Xamarin.Forms;

namespace RenleDex.Forms.Pages
{
    /// <summary>
    /// The chat's main page: one line per conversation, the latest first, marked while it has unread messages;
    /// a tap opens the conversation.
    /// </summary>
    public class ChatMainPage : TemplatedBasePage
    {
        private readonly ListView chatListView;
        private readonly TextLabel statusLine;

        public ChatMainPage()
        {
            SetDynamicResource(BackgroundColorProperty, "backgroundColor");

            statusLine = new TextLabel { Text = "Connecting...", IsVisible = false, labelTYpe = "nointernet" };
            statusLine.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            chatListView = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(CreateConversationCell)
            };
            chatListView.ItemTapped += ChatListView_ItemTapped;

            Content = new StackLayout { Children = { statusLine, chatListView } };

            MessagingCenter.Subscribe<ChatInit>(this, "ChatInit", (chatInit) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    statusLine.IsVisible = chatInit.isInitializing;
                });
            });

            MessagingCenter.Subscribe<ChatParticipant>(this, "ChatParticipant", (participant) =>
            {
                Device.BeginInvokeOnMainThread(OnAppearingCustom);
            });

            MessagingCenter.Subscribe<ChatStartMessage>(this, "UnreadMessageCounter", (message) =>
            {
                Device.BeginInvokeOnMainThread(OnAppearingCustom);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnAppearingCustom();
        }

        /// <summary>
        /// Reloads the conversations from the chat database.
        /// </summary>
        public void OnAppearingCustom()
        {
            var chatSQLClient = DependencyService.Get<IChatSQLClient>();
            var conversations = new ObservableCollection<ChatParticipantViewModel>();
            var myInfo = DependencyService.Get<IDBManager>().GetMyInfo();

            foreach (var chatParticipant in chatSQLClient.ListChatParticipants().OrderByDescending(x => x.LastMessageReceived))
            {
                var participant = chatSQLClient.GetParticipant(chatParticipant.Id);
                // the user's own messages come back from the messaging service too: no conversation with oneself
                if (participant == null || chatParticipant.Id == myInfo?.participantId)
                {
                    continue;
                }

                conversations.Add(new ChatParticipantViewModel
                {
                    ParticipantId = chatParticipant.Id,
                    Name = participant.FirstName + " " + participant.LastName,
                    HasUnreadMessages = chatParticipant.LastMessageReceived > chatParticipant.LastMessageRead,
                    Blocked = chatParticipant.Blocked
                });
            }

            chatListView.ItemsSource = conversations;
        }

        private Cell CreateConversationCell()
        {
            var nameLabel = new TextLabel { labelTYpe = "participantname", HorizontalOptions = LayoutOptions.StartAndExpand };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            var unreadIcon = new FontAwesomeLabel { Text = "\uf0e0" }; //fa-envelope
            unreadIcon.SetBinding(IsVisibleProperty, "HasUnreadMessages");
            unreadIcon.SetDynamicResource(Label.TextColorProperty, "TextPrimaryColor");

            return new ViewCell
            {
                View = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10),
                    Children = { nameLabel, unreadIcon }
                }
            };
        }

        private async void ChatListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var conversation = e.Item as ChatParticipantViewModel;
            if (conversation == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
            var chatPage = new ChatPage
            {
                BindingContext = new ChatPageModel
                {
                    ChatParticipantId = conversation.ParticipantId,
                    Title = conversation.Name,
                    OverrideBackButton = true,
                    OverrideRightButton = conversation.Blocked ? (int)RightButtonDisplay.BlockedFromChat : (int)RightButtonDisplay.Default
                }
            };
            await Navigation.PushAsync(chatPage);
        }
    }
}
