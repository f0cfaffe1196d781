using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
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
using ZXing.Net.Mobile.Forms;

namespace EventApp.Tests
{
    // 002's jobs, run through its pages on the Forms stand-in, with the app's services (001's implementers) faked.
    public class FormsTests
    {
        // A service of 001 as 002 sees it: answers with the given handlers (by method name), else with defaults;
        // records its calls.
        public class Fake<T> : DispatchProxy where T : class
        {
            public readonly Dictionary<string, Func<object[], object>> Handlers = new Dictionary<string, Func<object[], object>>();
            public readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

            public static Fake<T> Register(params (string, Func<object[], object>)[] handlers)
            {
                var service = DispatchProxy.Create<T, Fake<T>>();
                var fake = (Fake<T>)(object)service;
                foreach (var (name, handler) in handlers)
                {
                    fake.Handlers[name] = handler;
                }
                DependencyService.RegisterSingleton<T>(service);
                return fake;
            }

            public List<object[]> CallsTo(string name)
            {
                lock (Calls)
                {
                    return Calls.Where(c => c.Name == name).Select(c => c.Args).ToList();
                }
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                lock (Calls)
                {
                    Calls.Add((method.Name, args));
                }
                if (Handlers.TryGetValue(method.Name, out var handler))
                {
                    return handler(args);
                }
                var type = method.ReturnType;
                if (type == typeof(Task))
                {
                    return Task.CompletedTask;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var result = type.GetGenericArguments()[0];
                    return typeof(Task).GetMethod("FromResult").MakeGenericMethod(result).Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
                }
                return (type.IsValueType && type != typeof(void)) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) ? Activator.CreateInstance(type) : null;
            }
        }

        static readonly ParticipantInfo Me = new ParticipantInfo { participantId = 1, FirstName = "Ann", LastName = "Lee" };

        static readonly Dictionary<int, Participants> People = new Dictionary<int, Participants>
        {
            [1] = new Participants { ParticipantId = 1, FirstName = "Ann", LastName = "Lee" },
            [2] = new Participants { ParticipantId = 2, FirstName = "Bob", LastName = "Ray", Title = "CTO", Company = "Acme" },
            [3] = new Participants { ParticipantId = 3, FirstName = "Cy", LastName = "Doe" },
        };

        // Every interface of 002 answers with defaults; texts are their keys; I am Ann; the chat knows People.
        static void Setup()
        {
            // Forms set up with no main loop: Device runs its main-thread work at once (a test that started the app
            // had tied it to the device's main loop).
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            Xamarin.Forms.Forms.Init(null, null);
            SynchronizationContext.SetSynchronizationContext(context);
            // A test that started the app leaves its MyApp listening for the chat's start and stop.
            MessagingCenter.Unsubscribe<ChatStartMessage>(Android.Runtime.DeviceHost.Application, "ChatStartMessage");
            MessagingCenter.Unsubscribe<ChatStartMessage>(Android.Runtime.DeviceHost.Application, "ChatStopMessage");
            foreach (var type in typeof(IApiClient).Assembly.GetTypes().Where(t => t.IsInterface && t.Namespace == "RenleDex.Forms.Interfaces"))
            {
                typeof(Fake<>).MakeGenericType(type).GetMethod("Register").Invoke(null, new object[] { new (string, Func<object[], object>)[0] });
            }
            Fake<ITranslationManager>.Register(("GetText", a => a[0]));
            Fake<IDBManager>.Register(("GetMyInfo", a => Me));
            Fake<IChatSQLClient>.Register(("GetParticipant", a => People.TryGetValue((int)a[0], out var p) ? p : null));
        }

        static void Eventually(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(20);
            }
        }

        static NavigationPage Show(Type page, object pageModel)
        {
            var app = new RenleDex.Forms.App(page, pageModel);
            app.MainPage.SendAppearing();
            return (NavigationPage)app.MainPage;
        }

        static IEnumerable<Element> Tree(Element element)
        {
            return new[] { element }.Concat(element.LogicalChildren.SelectMany(Tree));
        }

        static List<string> Texts(Element element)
        {
            return Tree(element).OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text).ToList();
        }

        static CommentModel Comment(int id, int participantId, string type, int minutesAgo) =>
            new CommentModel { Id = id, participantId = participantId, CommentType = type, Comment = "c" + id, CreatedOn = DateTime.Now.AddMinutes(-minutesAgo) };

        [Fact]
        public void FeedShowsApprovedPostsAndMyOwnWithTheirAuthors()
        {
            Setup();
            var posts = new ObservableCollection<ActivityFeedModel>
            {
                new ActivityFeedModel { FirebaseId = "a", ParticipantId = 2, IsApproved = true, Comment = "Hello all", CreatedOn = DateTime.UtcNow, ActivityFeedCommentsDtos = new List<CommentModel> { Comment(1, 3, "Like", 1) } },
                new ActivityFeedModel { FirebaseId = "b", ParticipantId = 2, IsApproved = false, Comment = "Not approved", CreatedOn = DateTime.UtcNow },
                new ActivityFeedModel { FirebaseId = "c", ParticipantId = 1, IsApproved = false, Comment = "Mine, waiting", CreatedOn = DateTime.UtcNow },
                new ActivityFeedModel { FirebaseId = "d", ParticipantId = 9, IsApproved = true, Comment = "Unknown author", CreatedOn = DateTime.UtcNow },
            };
            Fake<IFeedClient>.Register(("LoadPosts", a => posts));
            Fake<IDeviceInfo>.Register(("AreParticipantsLoaded", a => true));

            var page = Show(typeof(ActivityFeedPage), new ActivityFeedPageModel { Title = "Feed", OverrideRightButton = 2 }).CurrentPage;

            ListView list = null;
            Eventually(() => (list = Tree(page).OfType<ListView>().FirstOrDefault()) != null && list.TemplatedItems.Count == 2);
            Assert.Contains("Hello all", Texts(list.TemplatedItems[0]));
            Assert.Contains("Bob Ray", Texts(list.TemplatedItems[0]));
            Assert.Contains("1 TxtLike", Texts(list.TemplatedItems[0]));
            Assert.Contains("Mine, waiting", Texts(list.TemplatedItems[1]));
        }

        [Fact]
        public void FeedHelperBuildsCommentsAndLikesOfKnownParticipants()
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

            var likes = FeedHelper.GetLikesVM(post, Me);
            Assert.Equal("CTO - Acme", likes[0].Subtext);
            likes.Sort(new LikeCommentComparer());
            Assert.Equal(new[] { 14, 13 }, likes.Select(l => l.CommentId));
            Assert.True(FeedHelper.GetIsLiked(post, Me));
        }

        [Fact]
        public void CountsUseTheSingularForOneTwentyOneAndSoOn()
        {
            Setup();
            Assert.Equal("1 TxtLike", FeedHelper.GetLikesCountFormatted(1));
            Assert.Equal("21 TxtLike", FeedHelper.GetLikesCountFormatted(21));
            Assert.Equal("11 likescounttxt", FeedHelper.GetLikesCountFormatted(11));
            Assert.Equal("1 CommentsCountSingleText", FeedHelper.GetCommentsCountFormatted(1));
            Assert.Equal("0 commentscounttxt", FeedHelper.GetCommentsCountFormatted(0));
        }

        [Fact]
        public void NewPostIsSentWithItsTextAndEarnsItsPoints()
        {
            Setup();
            var feed = Fake<IFeedClient>.Register(("CreateActivityFeedPost", a => Task.FromResult(new BaseResponseModel())));
            var gamification = Fake<IGamification>.Register(("GetIfGamificationEnabled", a => true));
            Fake<IUserSettingsManager>.Register(("GetEventId", a => 3));
            var page = Show(typeof(PostPage), new PostPageModel { Title = "NewPost", OverrideBackButton = true, OverrideRightButton = -1, Attach = true, SubmitButton = "POST" }).CurrentPage;

            Tree(page).OfType<PlaceholderEditor>().Single().Text = "Great talk";
            Tree(page).OfType<TextButton>().Single(b => b.Text == "POST").SendClicked();

            Eventually(() => gamification.CallsTo("SavePointsToDB").Count == 1);
            var post = (FeedPost)feed.CallsTo("CreateActivityFeedPost").Single()[0];
            Assert.Equal("Comment", post.PostType);
            Assert.Equal("Great talk", post.Comment);
            Assert.Equal(new object[] { 6, 3, "", true, 1 }, gamification.CallsTo("SavePointsToDB")[0]);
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

            Assert.Equal("Likes on this post:", popup.FindByName<TextLabel>("likesonthispost").Text);
            var texts = Texts(popup.FindByName<ListView>("likeListView").TemplatedItems.Single());
            Assert.Contains("Bob Ray", texts);
            Assert.Contains("CTO - Acme", texts);

            popup.FindByName<TextButton>("closeBtn").SendClicked();
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void RecentActivityGroupsOthersInteractionsByPostNewestFirst()
        {
            Setup();
            var chat = Fake<IChatSQLClient>.Register(("GetParticipant", a => People.TryGetValue((int)a[0], out var p) ? p : null));
            var now = DateTime.UtcNow;
            Fake<IFeedClient>.Register(("GetFeedInteractions", a => Task.FromResult(new List<RecentActivityModel>
            {
                new RecentActivityModel(1, 2, now.AddHours(-3)) { ActivityFeedId = "A", CommentTypeId = 1 },
                new RecentActivityModel(2, 3, now.AddHours(-1)) { ActivityFeedId = "A", CommentTypeId = 1 },
                new RecentActivityModel(3, 1, now) { ActivityFeedId = "A", CommentTypeId = 2 },
                new RecentActivityModel(4, 9, now) { ActivityFeedId = "B", CommentTypeId = 1 },
                new RecentActivityModel(5, 2, now.AddHours(-2)) { ActivityFeedId = "B", CommentTypeId = 2 },
            })));

            var page = Show(typeof(RecentActivityPage), new BasePageModel { Title = "Recent", OverrideRightButton = -1 }).CurrentPage;

            ListView list = null;
            Eventually(() => (list = Tree(page).OfType<ListView>().FirstOrDefault()) != null);
            Assert.Equal(new[] { "Cy Doe andTxt 1 PeopleLikesPost", "Bob Ray CommentsPost" }, list.TemplatedItems.Select(c => Texts(c)[0]));
            var seen = (RecentActivityCount)chat.CallsTo("SaveInteractionsCount").Single()[0];
            Assert.Equal(2, seen.Id);
        }

        [Fact]
        public void ChatShowsTheConversationAndItsNewMessages()
        {
            Setup();
            var yesterday = DateTime.UtcNow.AddDays(-1);
            Fake<IChatSQLClient>.Register(
                ("GetParticipant", a => People.TryGetValue((int)a[0], out var p) ? p : null),
                ("GetMessagesByParticipantId", a => new List<ChatMessage>
                {
                    new ChatMessage { FromPId = 2, ToPId = 1, Body = "Coffee?", Timestamp = yesterday },
                    new ChatMessage { FromPId = 1, ToPId = 2, Body = "Sure", Timestamp = yesterday.AddMinutes(1) },
                }));
            var page = Show(typeof(ChatPage), new ChatPageModel { ChatParticipantId = 2, Title = "Bob Ray", OverrideBackButton = true }).CurrentPage;

            MessagingCenter.Send(new RenleDex.ChatLib.ChatMessage { FrPId = 2, FrPNameDen = "Bob Ray", Msg = "At 10?", Time = DateTime.UtcNow, Key = "k1" }, "ChatMessage");

            var list = Tree(page).OfType<ChatListView>().Single();
            var texts = list.TemplatedItems.Select(Texts).ToList();
            Assert.Equal(5, texts.Count);
            Assert.Equal(yesterday.ToLocalTime().ToString("dddd, dd MMMM"), texts[0].Single());
            Assert.Equal(new[] { "Bob Ray", "Coffee?" }, texts[1].Take(2));
            Assert.Equal("Sure", texts[2][0]);
            Assert.Contains("At 10?", texts[4]);
        }

        [Fact]
        public void BlockingFromTheChatBlocksThePersonAndLeavesTheChat()
        {
            Setup();
            var api = Fake<IChatAPIClient>.Register(("BlockParticipant", a => Task.FromResult(new BaseResponseModel { Success = true })));
            var chat = Fake<IChatSQLClient>.Register(("GetMessagesByParticipantId", a => new List<ChatMessage>()));
            var popups = Fake<ICustomPopups>.Register();
            var navigation = Show(typeof(ChatPage), new ChatPageModel { ChatParticipantId = 2, Title = "Bob Ray", OverrideBackButton = true, OverrideRightButton = 0 });
            var page = (ChatPage)navigation.CurrentPage;

            var block = Tree(page).OfType<Button>().Single(b => b.AutomationId == "RightButton");
            Assert.Equal("Block", block.Text);
            block.SendClicked();

            Eventually(() => navigation.CurrentPage is ChatMainPage);
            Assert.Equal(2, api.CallsTo("BlockParticipant").Single()[1]);
            Assert.Equal(2, chat.CallsTo("BlockChatParticipant").Single()[0]);
            Assert.Equal("UserBlockedFromChat", popups.CallsTo("DisplayCustomAlert").Single()[1]);
            Assert.Equal("Unblock", block.Text);
        }

        [Fact]
        public void CheckInScannerChecksInOnlyWithThisEventsCode()
        {
            Setup();
            var settings = new Dictionary<string, string>();
            Fake<IUserSettingsManager>.Register(
                ("GetAppID", a => "7"), ("GetEventId", a => 3),
                ("GetString", a => settings.TryGetValue((string)a[0], out var v) ? v : (string)a[1]),
                ("SetString", a => settings[(string)a[0]] = (string)a[1]));
            var api = Fake<IApiClient>.Register(("ParticipantSelfCheckIn", a => Task.FromResult(new SelfCheckInResponseModel { Success = true })));
            var popups = Fake<ICustomPopups>.Register();
            var page = Show(typeof(CheckInScannerPage), new BasePageModel { Title = "CheckIn", OverrideRightButton = -1 }).CurrentPage;

            ZXingScannerView scanner = null;
            Eventually(() => (scanner = Tree(page).OfType<ZXingScannerView>().FirstOrDefault()) != null);
            scanner.RaiseScanResult(new ZXing.Result("7||4", ZXing.BarcodeFormat.QR_CODE));
            Assert.Equal("InvalidQRCode", popups.CallsTo("DisplayCustomAlert").Single()[1]);
            Assert.Empty(api.Calls);

            scanner.RaiseScanResult(new ZXing.Result("7||3", ZXing.BarcodeFormat.QR_CODE));
            Eventually(() => Texts(page).Contains("SuccessCheckdIn"));
            Assert.Equal("true", settings["IsCheckedIn_3"]);
        }

        [Fact]
        public void WebAccessScanSendsTheCodeForTheEventsModule()
        {
            Setup();
            var api = Fake<IApiClient>.Register(("ParticipantScan", a => Task.FromResult("true")));
            Fake<IUserSettingsManager>.Register(("GetMyAuthToken", a => "token"));
            var succeeded = new TaskCompletionSource<bool>();
            var subscriber = new object();
            MessagingCenter.Subscribe<WebAccessScannerPage>(subscriber, "OnWebScanSuccess", p => succeeded.TrySetResult(true));
            var page = Show(typeof(WebAccessScannerPage), new WebAccessPageModel { Title = "Web", EventId = 3, EventCode = "EV3", WebAccessModule = "PublicEvent", OverrideRightButton = -1 }).CurrentPage;

            ZXingScannerView scanner = null;
            Eventually(() => (scanner = Tree(page).OfType<ZXingScannerView>().FirstOrDefault()) != null);
            scanner.RaiseScanResult(new ZXing.Result("guid-1", ZXing.BarcodeFormat.QR_CODE));

            Assert.True(succeeded.Task.Wait(5000));
            MessagingCenter.Unsubscribe<WebAccessScannerPage>(subscriber, "OnWebScanSuccess");
            var call = api.CallsTo("ParticipantScan").Single();
            var request = (WebAccessModel)call[1];
            Assert.Equal(("token", "guid-1", 3, "EV3", "PublicEvent"), ((string)call[0], request.GUID, request.EventId, request.EventCode, request.WebAccessModule));
        }
    }
}
