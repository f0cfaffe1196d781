using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using RenleDex.Forms.Controls;
using RenleDex.Forms.Helpers;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using RenleDex.Forms.PageModels;
using RenleDex.Forms.Pages;
using RenleDex.Forms.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace EventApp.Tests
{
    public class FormsTests
    {
        class Translations : ITranslationManager
        {
            public string GetText(string key) => key;
        }

        class Colors : IColorManager
        {
            public Color GetThemedForegroundColor() => Color.White;
            public Color GetThemedBackgroundColor() => Color.Black;
        }

        class ChatDatabase : IChatSQLClient
        {
            public Dictionary<int, Participants> Participants = new Dictionary<int, Participants>();
            public Participants GetParticipant(int participantId) => Participants.TryGetValue(participantId, out var p) ? p : null;
            public List<ChatParticipant> ListChatParticipants() => new List<ChatParticipant>();
            public bool MessageExistsInChat(string key) => false;
            public void SaveMessage(ChatMessage chatMessage) { }
            public List<ChatMessage> GetMessagesByParticipantId(int participantId) => new List<ChatMessage>();
            public void ChangeLastMessageRead(int participantId, DateTime lastMessageRead) { }
            public void BlockChatParticipant(int participantId) { }
            public void UnblockChatParticipant(int participantId) { }
            public void SaveInteractionsCount(RecentActivityCount recentActivityCount) { }
            public RecentActivityCount GetInteractionsCount() => null;
            public void RestoreConnection() { }
        }

        static readonly ParticipantInfo Me = new ParticipantInfo { participantId = 1, FirstName = "Ann", LastName = "Lee" };

        static ChatDatabase Setup()
        {
            var database = new ChatDatabase();
            database.Participants[1] = new Participants { ParticipantId = 1, FirstName = "Ann", LastName = "Lee" };
            database.Participants[2] = new Participants { ParticipantId = 2, FirstName = "Bob", LastName = "Ray", Title = "CTO", Company = "Acme" };
            DependencyService.RegisterSingleton<IChatSQLClient>(database);
            DependencyService.RegisterSingleton<ITranslationManager>(new Translations());
            DependencyService.RegisterSingleton<IColorManager>(new Colors());
            return database;
        }

        static CommentModel Comment(int id, int participantId, string type, int minutesAgo) =>
            new CommentModel { Id = id, participantId = participantId, CommentType = type, Comment = "c" + id, CreatedOn = DateTime.Now.AddMinutes(-minutesAgo) };

        [Fact]
        public void FeedShowsCommentsAndLikesOfKnownParticipants()
        {
            Setup();
            var post = new ActivityFeedModel
            {
                ActivityFeedCommentsDtos = new List<CommentModel>
                {
                    Comment(10, 2, "Comment", 30), Comment(11, 1, "Comment", 20), Comment(12, 9, "Comment", 10),
                    Comment(13, 2, "Like", 5), Comment(14, 1, "Like", 50),
                }
            };

            var comments = FeedHelper.GetCommentVM(post, Me);
            Assert.Equal(new[] { 10, 11 }, comments.Select(c => c.CommentId));
            Assert.Equal(new[] { false, true }, comments.Select(c => c.IsMyComment));
            Assert.Equal("Bob Ray", comments[0].ParticipantName);

            var likes = FeedHelper.GetLikesVM(post, Me);
            Assert.Equal("CTO - Acme", likes[0].Subtext);
            likes.Sort(new LikeCommentComparer());
            Assert.Equal(new[] { 14, 13 }, likes.Select(l => l.CommentId));
            Assert.Equal("2 likescounttxt", FeedHelper.GetLikesCount(post, Me));
            Assert.True(FeedHelper.GetIsLiked(post, Me));
        }

        [Fact]
        public void LikeAndCommentCountsUseTheSingularForOneTwentyOneAndSoOn()
        {
            Setup();
            Assert.Equal("1 TxtLike", FeedHelper.GetLikesCountFormatted(1));
            Assert.Equal("21 TxtLike", FeedHelper.GetLikesCountFormatted(21));
            Assert.Equal("11 likescounttxt", FeedHelper.GetLikesCountFormatted(11));
            Assert.Equal("1 CommentsCountSingleText", FeedHelper.GetCommentsCountFormatted(1));
            Assert.Equal("0 commentscounttxt", FeedHelper.GetCommentsCountFormatted(0));
        }

        [Fact]
        public void LikeListPopupLoadsItsXamlAndListsWhoLiked()
        {
            Setup();
            var app = new Application { MainPage = new NavigationPage(new ContentPage()) };
            var popup = new LikeListPopupPage
            {
                BindingContext = new LikeListPageModel
                {
                    LikeList = new List<LikeCommentViewModel> { new LikeCommentViewModel { ParticipantName = "Bob Ray", Subtext = "CTO - Acme" } }
                }
            };
            app.MainPage.Navigation.PushModalAsync(popup);

            var title = popup.FindByName<TextLabel>("likesonthispost");
            Assert.Equal("Likes on this post:", title.Text);
            var list = popup.FindByName<ListView>("likeListView");
            var names = Texts(list.TemplatedItems.Single());
            Assert.Contains("Bob Ray", names);
            Assert.Contains("CTO - Acme", names);

            popup.FindByName<TextButton>("closeBtn").SendClicked();
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }

        static List<string> Texts(Element element)
        {
            var texts = new List<string>();
            if (element is Label label)
            {
                texts.Add(label.Text);
            }
            foreach (var child in element.LogicalChildren)
            {
                texts.AddRange(Texts(child));
            }
            return texts;
        }
    }
}
