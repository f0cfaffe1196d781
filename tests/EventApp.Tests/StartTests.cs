using System;
using System.Linq;
using Xunit;

namespace EventApp.Tests
{
    // The start: the device starts EventApp (MyApp, then SplashActivity) against the stand-in server, and a user
    // goes from the first screen to the event's main menu.
    public class StartTests
    {
        [Fact]
        public void ASignedInUserEntersTheEventByItsCodeAndReachesItsMenu()
        {
            using var phone = new DeviceProcess();
            Assert.StartsWith("== MainActivity\n", phone.Screen);
            phone.Do("tap txt_signup_footer", "LoginActivity");
            phone.Do("type txtUsername ben@example.com", "LoginActivity");
            phone.Do("type txtPassword summit2030", "LoginActivity");
            phone.Do("tap BtnLogin", "SegmentActivity");
            phone.Do("type EditText Networking", "SegmentActivity");
            phone.Do("item Spinner 2", "SegmentActivity");
            phone.Do("tap btnNext", "AddEventActivity");
            phone.Do("type edit_AddEvent_Search SUMMIT30", "AddEventActivity");
            Assert.Contains("#lblHeader \"Nordic Tech Summit 2030\"", phone.Do("tap imageSearchIcon", "EventDetailsActivity"));
            phone.Do("tap Continue", "InterestActivity");
            var menu = phone.Do("tap btnSkip", "BrandActivity");
            Assert.Contains("#lblProgram \"Program\"", menu);
            Assert.Contains("#lblEventname \"Nordic Tech Summit 2030\"", menu);
        }

        [Fact]
        public void ASignedInUserWhoRestartsBeforeEnteringAnEventIsAskedForOneWithNoErrorDialog()
        {
            var folder = DeviceProcess.NewFolder();
            using (var first = new DeviceProcess(folder))
            {
                first.SignInAsAnna();
            }
            using var phone = new DeviceProcess(folder);
            Assert.StartsWith("== BrandActivity\n", phone.Screen);
            Assert.Contains("#txtSelectEvent \"Select an event\"", phone.Screen);
            Assert.DoesNotContain("-- dialog", phone.Command("wait"));
            phone.Do("tap rltSelectEvent", "AddEventActivity");
            Assert.Contains("#txtEventName \"Nordic Tech Summit 2030\"", phone.EnterTheEvent());
        }

        [Fact]
        public void ANewUserWithAWrongEventCodeStaysToTryAgain()
        {
            using var phone = new DeviceProcess();
            phone.Do("type et_email " + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com", "MainActivity");
            phone.Do("type et_password pw123456", "MainActivity");
            phone.Do("tap checkbox", "MainActivity");
            phone.Do("tap btn_details_next_btn", "SegmentActivity");
            phone.Do("type EditText Networking", "SegmentActivity");
            phone.Do("item Spinner 1", "SegmentActivity");
            phone.Do("tap btnNext", "AddEventActivity");
            phone.Do("type edit_AddEvent_Search NOSUCH", "AddEventActivity");
            var screen = phone.Do("tap imageSearchIcon", "AddEventActivity");
            Assert.Contains("-- dialog\n  TextView #etComment \"Incorrect code.\"", screen);
        }

        [Fact]
        public void TheLauncherBuildStartsWithTheAppsTheUserAdded()
        {
            var folder = DeviceProcess.NewFolder();
            using (var phone = new DeviceProcess(folder, launcher: true))
            {
                Assert.StartsWith("== RenledexGoActivity\n", phone.Screen);
                phone.Do("type txtUserInput EVENTAPP", "RenledexGoActivity");
                phone.Do("tap btnSearch", "MainActivity");
            }
            using var next = new DeviceProcess(folder, launcher: true);
            next.Do("type mTxtAppCode DESIGNWEEK", "WelcomeActivity");
            var screen = next.Do("tap imageSearchIcon", "WelcomeActivity");
            Assert.Contains("[0] EventApp |", screen);
            Assert.Contains("[1] Design Week |", screen);
        }

        // AtEventMenu signs in with the policy ticked: its next start shows the menu, no policy screen.
        [Fact]
        public void TheNextStartGoesStraightToTheEventsMenu()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Program", "ProgramActivity");
        }

        [Fact]
        public void TheSignedInDeviceIsRegisteredForPushesAndAPushsNotificationOpensTheEventsMenu()
        {
            using var phone = DeviceProcess.AtEventMenu();
            Assert.Contains(TestServer.Server.Store.Items("Accounts").First(a => (string)a["Username"] == "anna@example.com")["Devices"], d => (string)d["Uri"] != "");
            phone.Do("tap Program", "ProgramActivity");
            var pushed = phone.Do("push instanceid=10 instancename=Nordic Tech Summit 2030 message=Doors open at 8:30", "ProgramActivity");
            Assert.Contains("-- notification 10: Nordic Tech Summit 2030 | Doors open at 8:30", pushed);
            phone.Do("notification 10", "BrandActivity");
            phone.Do("push instanceid=10 instancename=Nordic Tech Summit 2030 message=Visit Fjord Labs itemId=700", "BrandActivity");
            phone.Do("notification 10", "BrandChoiceActionActivity");
            phone.Do("back", "BrandActivity");
        }
    }
}
