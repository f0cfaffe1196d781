using System;
using System.IO;
using Device;
using Xunit;

namespace EventApp.Tests
{
    // The start: the device starts EventApp (MyApp, then SplashActivity) against the stand-in server, and a user
    // goes from the first screen to the event's main menu.
    public class StartTests
    {
        static Phone StartPhone()
        {
            var phone = new Phone(TestServer.Server.Url, Path.Combine(Path.GetTempPath(), "eventapp-device-" + Guid.NewGuid().ToString("N")));
            phone.Start();
            return phone;
        }

        static string Do(Phone phone, string command, string expectedScreen)
        {
            var screen = phone.Command(command);
            Assert.True(screen.StartsWith("== " + expectedScreen + "\n"), command + " gave:\n" + screen);
            return screen;
        }

        [Fact]
        public void ASignedInUserEntersTheEventByItsCodeAndReachesItsMenu()
        {
            var phone = StartPhone();
            Assert.StartsWith("== MainActivity", phone.Screen());
            Do(phone, "tap txt_signup_footer", "LoginActivity");
            Do(phone, "type txtUsername ben@example.com", "LoginActivity");
            Do(phone, "type txtPassword summit2030", "LoginActivity");
            Do(phone, "tap BtnLogin", "SegmentActivity");
            Do(phone, "type EditText Networking", "SegmentActivity");
            Do(phone, "item Spinner 2", "SegmentActivity");
            Do(phone, "tap btnNext", "AddEventActivity");
            Do(phone, "type edit_AddEvent_Search SUMMIT30", "AddEventActivity");
            Assert.Contains("#lblHeader \"Nordic Tech Summit 2030\"", Do(phone, "tap imageSearchIcon", "EventDetailsActivity"));
            Do(phone, "tap Continue", "InterestActivity");
            var menu = Do(phone, "tap btnSkip", "BrandActivity");
            Assert.Contains("#lblProgram \"Program\"", menu);
            Assert.Contains("#lblEventname \"Nordic Tech Summit 2030\"", menu);
            Do(phone, "tap Program", "ProgramActivity");
        }

        [Fact]
        public void ANewUserWithAWrongEventCodeStaysToTryAgain()
        {
            var phone = StartPhone();
            Do(phone, "type et_email " + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com", "MainActivity");
            Do(phone, "type et_password pw123456", "MainActivity");
            Do(phone, "tap checkbox", "MainActivity");
            Do(phone, "tap btn_details_next_btn", "SegmentActivity");
            Do(phone, "type EditText Networking", "SegmentActivity");
            Do(phone, "item Spinner 1", "SegmentActivity");
            Do(phone, "tap btnNext", "AddEventActivity");
            Do(phone, "type edit_AddEvent_Search NOSUCH", "AddEventActivity");
            var screen = Do(phone, "tap imageSearchIcon", "AddEventActivity");
            Assert.Contains("-- dialog\n  TextView #etComment \"Incorrect code.\"", screen);
        }
    }
}
