using System.Linq;
using Xunit;

namespace EventApp.Tests
{
    // Information and media: each job from the event's menu, as a user runs it on the device.
    public class InformationJobTests
    {
        [Fact]
        public void InformationListsTheItemsOutsideThePinnedFolderAndOpensAFoldersItem()
        {
            using var phone = DeviceProcess.AtEventMenu();
            var list = phone.Do("tap Information", "InformationActivity");
            Assert.Contains("ListView #listView1 (3 items)\n    [0] Sponsors\n    [1] Code of conduct\n    [2] Summit website\n", list);
            Assert.Contains("Gold sponsors", phone.Do("item listView1 0", "InformationSpeakerActivity"));
            var detail = phone.Do("item listView 0", "InformationDetailsSlideActivity");
            Assert.Contains("[0] Gold sponsors | Fjord Labs and Northwind make the summit possible.\n", detail);
        }

        [Fact]
        public void ANoteIsAddedThenEdited()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Notes", "NotesActivity");
            Assert.DoesNotContain("#txtAddNotes", phone.Do("tap txtRightIcon3", "AddNotesActivity"));
            phone.Do("type txtAnswer Ask about the workshop rooms", "AddNotesActivity");
            Assert.Contains("TextView #txtDelete", phone.Do("tap txtAddNotes", "AddNotesActivity"));
            Assert.Contains("[0] Ask about the workshop rooms |", phone.Do("back", "NotesActivity"));
            phone.Do("item listview 0", "AddNotesActivity");
            phone.Do("type txtAnswer Ask about room 2", "AddNotesActivity");
            Assert.Contains("ListView #listview (1 items)\n    [0] Ask about room 2 |", phone.Do("back", "NotesActivity"));
        }

        [Fact]
        public void TheImageGalleryOpensAPictureOfTheEvent()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains("GridView #GridView (1 items)\n    [0] Hall A before the opening\n", phone.Do("tap Image gallery", "ImageGalleryActivity"));
            Assert.Contains("#ImageTitle \"Hall A before the opening\"", phone.Do("item GridView 0", "ImageGalleryDetailActivity"));
        }

        [Fact]
        public void TheLiveStreamPlaysTheEventsVideo()
        {
            using var phone = DeviceProcess.AtEventMenu();
            var player = phone.Do("tap Live stream", "VideoPlayerFloatingActivity");
            Assert.Contains("WebView #webview <file:///android_asset/youtubeplayer.html?videoId=summit30-live>", player);
        }

        [Fact]
        public void TheEventsNameOpensWhatTheEventIsAndWhere()
        {
            using var phone = DeviceProcess.AtEventMenu();
            var about = phone.Do("tap linearEventName", "AboutTheEventActivity");
            Assert.Contains("#lblDescText \"Three days of talks, workshops and meetings.\"", about);
            Assert.Contains("#txtLocation \"Oslo\"", about);
        }

        [Fact]
        public void SocialMediaOpensAnItemOfTheEventsNewsFeed()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains("[0] Summit news", phone.Do("tap Social media", "SocialMediaActivity"));
            Assert.Contains("[1] Registration opens", phone.Do("item listView 0", "SocialMediaDetailActivity"));
            var item = phone.Do("item ListView 1", "SocialMediaNewsFeedDetailActivity");
            Assert.Contains("#txtTitle \"Registration opens\"", item);
            Assert.Contains("#txtDesc \"Registration for the summit is now open.\"", item);
        }

        // The menu shows the ticket only in an app whose accounts confirm their e-mail (the seed's signs in with a
        // password): the test turns the app to that mode, signs in with the code the server "e-mails", and turns it back.
        [Fact]
        public void AParticipantWithAConfirmedEmailSeesTheTicketOfTheEvent()
        {
            var app = TestServer.Server.Store.Data["Apps"].First();
            var mode = app["AuthenticationMode"];
            app["AuthenticationMode"] = "Confirmedemail";
            try
            {
                using var phone = new DeviceProcess();
                phone.Do("type et_email anna@example.com", "MainActivity");
                phone.Do("tap checkbox", "MainActivity");
                phone.Do("tap btn_details_next_btn", "RegistrationCodeActivity");
                var anna = TestServer.Server.Store.Data["Accounts"].First(a => (string)a["Email"] == "anna@example.com");
                phone.Do("type txtCode " + anna["PendingCode"], "RegistrationCodeActivity");
                phone.Do("tap BtnNext", "AddEventActivity");
                phone.Do("type edit_AddEvent_Search SUMMIT30", "AddEventActivity");
                phone.Do("tap imageSearchIcon", "EventDetailsActivity");
                phone.Do("tap Continue", "InterestActivity");
                Assert.Contains("#lblTicket \"Ticket\"", phone.Do("tap btnSkip", "BrandActivity"));
                Assert.Contains("#my_ticket_code \"NTS-0100\"", phone.Do("tap Ticket", "MyTicketActivity"));
            }
            finally
            {
                app["AuthenticationMode"] = mode;
            }
        }
    }
}
