using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using EventApp.Core.HelperClasses;
using Xunit;

// The app's code keeps its state in statics (the database, the sign-in, the server's address): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EventApp.Tests
{
    // The stand-in event platform (stubs/EventServer) for the whole test run, started before any of the app's code
    // reads EVENTAPP_SERVER, so that no test reaches the real hosts.
    static class TestServer
    {
        public static EventServer.RunningServer Server;

        [ModuleInitializer]
        internal static void Start()
        {
            Server = EventServer.Program.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "seed.json"));
            Environment.SetEnvironmentVariable("EVENTAPP_SERVER", Server.Url);
        }
    }

    // The app's talk with the event platform: APIClient as the screens use it, storing what it reads in the app's database.
    public class ServerTests
    {
        static APIClient NewClient()
        {
            var folder = Path.Combine(Path.GetTempPath(), "eventapp-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", folder);
            SQLClient.DisposeSQLClient(true);
            DBFactory.Database().Wait();
            return new APIClient();
        }

        // Signs in, finds the event by its code and enters it, as the sign-in and add-event screens do.
        static string EnterEvent(APIClient api, string username)
        {
            Assert.Equal("success", api.Login("1", username, "summit2030").Result);
            Assert.Equal("10", api.GetEventByEventCode(Utils.AuthToken, "summit30").Result);
            Assert.Equal("success", api.ChangeInstance(Utils.AuthToken, 10, "SUMMIT30", "AndroidFCM").Result);
            return Utils.NewAuthToken;
        }

        [Fact]
        public void SigningInAndEnteringTheEventReadsItsProgramsAndParticipants()
        {
            var api = NewClient();
            Assert.Equal("The user name or password is incorrect.", api.Login("1", "anna@example.com", "wrong").Result);
            var auth = EnterEvent(api, "anna@example.com");

            Assert.Equal("success", api.GetPrograms(auth, 10, string.Empty).Result);
            Assert.Equal(new[] { "Building with AI", "Opening keynote", "Secure by design" }, SQLClient.getInstance().GetProgramList(10).Select(p => p.Title).OrderBy(t => t));
            Assert.Equal("success", api.GetParticipants(auth, 10).Result);
            Assert.Contains(SQLClient.getInstance().GetParticipants(10), p => p.FirstName == "Clara" && p.Company == "Nordic Health");
        }

        [Fact]
        public void InterestsTheParticipantSetsComeBackInTheNextParticipantList()
        {
            var api = NewClient();
            var auth = EnterEvent(api, "ben@example.com");
            Assert.Equal("success", api.GetParticipants(auth, 10).Result);

            Assert.Equal("Success", api.UpdateIntrest(auth, 101, new List<string> { "Security" }, 10).Result);
            Assert.Equal("success", api.GetParticipants(auth, 10).Result);
            Assert.Equal(new[] { "Security" }, SQLClient.getInstance().GetParticipantIntrest(101, 10).Select(i => i.title));
        }
    }
}
