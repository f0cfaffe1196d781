using System.Linq;
using Xunit;

namespace EventApp.Tests
{
    // The jobs of participants and profile, each from the event's menu as a user runs it (Anna, participant 100).
    public class PeopleJobTests
    {
        static T OnServer<T>(System.Func<EventServer.Store, T> read)
        {
            var store = TestServer.Server.Store;
            lock (store)
                return read(store);
        }

        [Fact]
        public void AParticipantFavouritedFromTheListIsInTheFavouritesTabAndTheUserStateAndTheLeaderboardRanksThePoints()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Dialogues", "DialogActivity");
            phone.Do("item pollsListview 1", "DialoguesDetailActivity");
            phone.Do("tap Tuesday", "DialoguesDetailActivity");
            phone.Do("tap Submit response", "DialoguesDetailActivity");
            phone.Do("tap Success", "DialoguesDetailActivity");
            phone.Do("back", "DialogActivity");
            phone.Do("tap txtSliderIcon", "DialogActivity");
            var list = phone.Do("tap Participants", "ParticipantActivity");
            Assert.Contains("(3 items)\n    [0] Anna Berg | Engineer | Fjord Labs | AB\n    [1] Ben Okafor | Product manager | Northwind | BO\n", list);
            Assert.Contains("Ben Okafor | Product manager | Northwind", phone.Do("item lstContent 1", "ParticipantDetailsSlideActivity"));
            phone.Do("tap Favourite", "ParticipantDetailsSlideActivity");
            Assert.Contains("#b \"Favourite (1)\"", phone.Do("back", "ParticipantActivity"));
            Assert.Contains("#lstContent (1 items)\n    [0] Ben Okafor", phone.Do("tap b", "ParticipantActivity"));
            var favourites = OnServer(s => s.Items("UserStates").Single(u => (int)u["EventId"] == 10 && (string)u["UserId"] == "0b5f3c9e-7a4e-4c63-9a0e-2f7c1d9b6a11")["State"]["FavouriteParticipants"].ToString());
            Assert.Contains("101", favourites);
            var board = phone.Do("tap c", "ParticipantActivity");
            Assert.Contains("Ben Okafor | Northwind | Product manager | 50 points", board);
            Assert.Contains("Anna Berg | Fjord Labs | Engineer | ", board);
            Assert.DoesNotContain("#txtParticipantScore \"-\"", board);
            var points = OnServer(s => s.Items("Points").Where(p => (int)p["ParticipantId"] == 100).ToList());
            Assert.Contains(points, p => (int)p["RuleId"] == 4 && (string)p["ItemId"] == "500");
            var myPoints = phone.Do("tap mainView", "MyPointViewActivity");
            Assert.Contains("#txtparticipantearnedpoints \"" + points.Sum(p => (int)p["Points"]) + " / \"", myPoints);
        }

        [Fact]
        public void TheUserUpdatesTheirProfileOnTheServerAndSeesTheirInformation()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains("EditText \"+47 400 00 001\"", phone.Do("tap txtIconProfile", "ProfileListActivity"));
            phone.Do("type EditText:6 +47 400 00 099", "ProfileListActivity");
            Assert.Contains("-- toast: Your profile was saved.", phone.Do("tap Save", "BrandActivity"));
            Assert.Equal("+47 400 00 099", OnServer(s => (string)s.Find("Participants", 100)["Phone"]));
            Assert.Contains("Grand Hotel, room 512 | Hotel", phone.Do("tap Profile", "MyInformationActivity"));
        }

        [Fact]
        public void TheUserTurnsOffPushNotificationsInTheSettings()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains("CheckBox [x] \"Push notifications\"", phone.Do("tap Settings", "SettingActivity"));
            Assert.Contains("CheckBox [ ] \"Push notifications\"", phone.Do("tap Push notifications", "SettingActivity"));
            Assert.False(OnServer(s => (bool)s.AccountByName(1, "Email", "anna@example.com")["AllowPush"]));
        }

        [Fact]
        public void TheMenusSearchFieldOpensTheSearchWhichListsResultsForWhatIsTyped()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains("#searchlistview (0 items)", phone.Do("tap searchEditText", "FullTextSearchActivity"));
            Assert.Contains("#searchlistview (1 items)\n    [0] Opening keynote\n", phone.Do("type search_src_text keynote", "FullTextSearchActivity"));
            Assert.Contains("#searchlistview (1 items)\n    [0] Wi-Fi\n", phone.Do("type search_src_text Wi-Fi", "FullTextSearchActivity"));
        }
    }
}
