using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EventApp.Tests
{
    // The jobs of the Forms pages that the event's menu opens through FormsEntryActivity: the activity feed, the
    // chat, check-in and web access, each from the menu on the device.
    public class FormsJobTests
    {
        static string Unique(string text) => text + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        // The place of the list's item that shows the text.
        static string ItemOf(string screen, string text) => Regex.Match(screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value;

        [Fact]
        public void AParticipantPostsInTheFeedLikesAPostAndSeesWhoLikedHers()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Activity feed", "FormsEntryActivity / ActivityFeedPage");
            var feed = phone.Do("wait", "FormsEntryActivity / ActivityFeedPage");
            Assert.Contains("| Ben Okafor | Product manager - Northwind |", feed);
            Assert.Contains("TextLabel #inputBox \"Write something…\"", feed);
            phone.Do("tap inputBox", "FormsEntryActivity / PostPage");
            var text = Unique("See you at the booth");
            phone.Do("type editor " + text, "FormsEntryActivity / PostPage");
            phone.Do("tap btnSubmit", "FormsEntryActivity / ActivityFeedPage");
            feed = phone.Do("wait", "FormsEntryActivity / ActivityFeedPage");
            Assert.Matches(@"AB \| Anna Berg \| [^\n]*\| " + Regex.Escape(text) + @" \| 0 likes \| 0 comments \|", feed);
            var post = TestServer.Server.Store.Items("FeedPosts").Single(p => (string)p["Comment"] == text && (int)p["ParticipantId"] == 100);
            // a text post earns the feed post rule (6), not the photo rule (7)
            Assert.Equal(new[] { 6 }, TestServer.Server.Store.Items("Points").Where(p => (string)p["ItemId"] == (string)post["Id"] && (int)p["RuleId"] >= 6).Select(p => (int)p["RuleId"]));

            phone.Do("item activityListView " + ItemOf(feed, "Looking forward to the keynote!"), "FormsEntryActivity / SinglePostPage");
            phone.Do("tap lblLikeText", "FormsEntryActivity / SinglePostPage");
            Assert.Contains(TestServer.Server.Store.Items("FeedPosts").Single(p => (int)p["Id"] == 1)["ActivityFeedCommentsDtos"],
                c => (string)c["CommentType"] == "Like" && (int)c["ParticipantId"] == 100);
            Assert.Contains("TextView #lblMainHeaderTitle \"Image\"", phone.Do("tap postImg", "FeedImageDetailActivity"));
            phone.Do("back", "FormsEntryActivity / SinglePostPage");
            phone.Do("back", "FormsEntryActivity / ActivityFeedPage");
            Assert.Contains("[0] BO | Ben Okafor likes your post |", phone.Do("tap Recent activity", "FormsEntryActivity / RecentActivityPage"));
        }

        [Fact]
        public void AParticipantAnswersAMessageInTheChat()
        {
            using var phone = DeviceProcess.AtEventMenu();
            var conversations = phone.Do("tap txtIconChat", "FormsEntryActivity / ChatMainPage");
            Assert.Contains("[0] Ben Okafor", conversations);
            phone.Do("item chatListView 0", "FormsEntryActivity / ChatPage");
            Assert.Contains("] Ben Okafor | Hi Anna, shall we meet at the opening? |", phone.Do("wait", "FormsEntryActivity / ChatPage"));
            var text = Unique("Yes, see you there");
            phone.Do("type inputBox " + text, "FormsEntryActivity / ChatPage");
            Assert.Contains("] " + text + " |", phone.Do("tap send", "FormsEntryActivity / ChatPage"));
            Assert.Contains(TestServer.Server.Store.Items("Messages"), m => (string)m["Msg"] == text && (int)m["FrPId"] == 100 && (int)m["ToPId"] == 101);
        }

        [Fact]
        public void AParticipantChecksInByScanningTheEventsCode()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains("Label \"Scan the QR code\"", phone.Do("tap Check in", "FormsEntryActivity / CheckInScannerPage"));
            Assert.Contains("-- dialog\n  TextView \"This QR code is not valid.\"", phone.Do("scan 1||99", "FormsEntryActivity / CheckInScannerPage"));
            phone.Do("tap OK", "FormsEntryActivity / CheckInScannerPage");
            var result = phone.Do("scan 1||10", "FormsEntryActivity / CheckInScannerPage");
            Assert.Contains("Label #resultLabel \"You are checked in. Welcome!\"", result);
            Assert.True((bool)TestServer.Server.Store.Find("Participants", 100)["CheckedIn"]);
            phone.Dispose();
            using var restarted = new DeviceProcess(phone.DataFolder);
            Assert.Contains("#mTxtLabelCheckedIn \"Checked in\"", restarted.Screen);
            Assert.DoesNotContain("\"Check in\"", restarted.Screen);
        }

        [Fact]
        public void AParticipantSignsInAWebPageByScanningItsCode()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Web access", "FormsEntryActivity / WebAccessScannerPage");
            Assert.Contains("-- dialog\n  TextView \"Could not connect. Please try again.\"", phone.Do("scan " + Guid.NewGuid(), "FormsEntryActivity / WebAccessScannerPage"));
            phone.Do("tap OK", "FormsEntryActivity / WebAccessScannerPage");
            var code = "3f6c2a9e-8d41-4b7a-9c15-2e0b7d64a1f3";
            var menu = phone.Do("scan " + code, "BrandActivity");
            Assert.Contains("-- dialog\n  TextView \"The code was scanned: the web page is signed in.\"", menu);
            Assert.Contains(TestServer.Server.Store.Items("WebAccess"), w => (string)w["GUID"] == code && (string)w["Module"] == "PrivateEvent");
        }
    }
}
