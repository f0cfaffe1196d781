using System.Collections.Generic;
using System.IO;
using System.Linq;
using EventApp.Core.Model;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;

namespace EventApp.Tests
{
    // The program's jobs, from the event's menu: the program list (its tracks and tag filter), a program's page with
    // My Program, a program of one's own in My Program, and a program's questions and evaluation.
    public class ProgramJobTests
    {
        const string Anna = "0b5f3c9e-7a4e-4c63-9a0e-2f7c1d9b6a11";

        static IEnumerable<JObject> AnnasAnswers(int programId) =>
            TestServer.Server.Store.Items("Responses").Where(r => (int)r["ParticipantId"] == 100 && (int?)r["ProgramId"] == programId).ToList();

        static List<int> AnnasMyPrograms() =>
            TestServer.Server.Store.Items("UserStates").Where(s => (string)s["UserId"] == Anna && (int)s["EventId"] == 10)
                .SelectMany(s => s["State"]["MyPrograms"]).Select(p => (int)p["Id"]).ToList();

        [Fact]
        public void TheProgramListShowsEachDaysProgramsAndTracksAndFiltersThemByTag()
        {
            using var phone = DeviceProcess.AtEventMenu();
            var all = phone.Do("tap Program", "ProgramActivity");
            Assert.Contains("[1] 09:00 | Opening keynote | 1 hr", all);
            Assert.Contains("[2] 11:00 | Workshops | 1 Items", all);
            var track = phone.Do("tap Workshops", "TrackItemActivity");
            Assert.Contains("#txtTitle \"Workshops\"", track);
            Assert.Contains("11:00 | 1 hr 30 min | Building with AI", track);
            phone.Do("back", "ProgramActivity");
            phone.Do("tap txtFilterIcon", "ProgramActivity");
            phone.Do("tap Hands-on", "ProgramActivity");
            var filtered = phone.Do("tap OK", "ProgramActivity");
            Assert.Contains("#Allbtn \"All (filtered)\"", filtered);
            Assert.Contains("#AllProgram (2 items)", filtered);
            Assert.Contains("11:00 | Building with AI", filtered);
        }

        static string[] TrackedItemIds(DeviceProcess phone, string action)
        {
            var database = Directory.GetFiles(phone.DataFolder, "EventApp_*.sqlite", SearchOption.AllDirectories).Single();
            using var conn = new SQLiteConnection(database);
            return conn.Query<UsageData>("SELECT * FROM UsageData WHERE Action = ?", action).Select(u => u.ItemId).ToArray();
        }

        // (the program screen that the menu closed when it opened the program again no longer counts the change)
        [Fact]
        public void AProgramsPageAddsItToMyProgramAndItsStarTakesItOut()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Program", "ProgramActivity");
            phone.Do("back", "ProgramActivity");
            phone.Do("tap lblProgram", "ProgramActivity");
            var page = phone.Do("tap Opening keynote", "ProgramDetailsSlideActivity");
            Assert.Contains("[0] Opening keynote | Mon 10 Jun, 09:00 - 10:00 (1 hr)", page);
            Assert.Contains("The year in technology. | Media", page);
            Assert.Contains("Keynote slides", page);
            Assert.Contains("Linked programs", page);
            Assert.Contains("| Program added |", phone.Do("tap Add to My Program", "ProgramDetailsSlideActivity"));
            Assert.Contains(1000, AnnasMyPrograms());
            Assert.Equal(new[] { "1000" }, TrackedItemIds(phone, "AddToMyProgram"));
            Assert.Contains("[0] Secure by design | Tue 11 Jun, 09:30 - 10:30 (1 hr)", phone.Do("swipe viewPagerProgramDetailSlider 1", "ProgramDetailsSlideActivity"));
            Assert.Contains("#MyProgramBtn \"My Program (1)\"", phone.Do("back", "ProgramActivity"));
            var mine = phone.Do("tap MyProgramBtn", "ProgramActivity");
            Assert.Contains("#MyProgram (2 items)", mine);
            Assert.Contains("09:00 | Opening keynote", mine);
            Assert.Contains("#MyProgramBtn \"My Program (0)\"", phone.Do("tap txtFavIcon", "ProgramActivity"));
            Assert.DoesNotContain(1000, AnnasMyPrograms());
        }

        [Fact]
        public void AProgramOfOnesOwnGoesIntoMyProgram()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Program", "ProgramActivity");
            phone.Do("tap MyProgramBtn", "ProgramActivity");
            phone.Do("tap mRelAddProg", "AddMyProgramActivity");
            phone.Do("type edtProgramTitle Team lunch", "AddMyProgramActivity");
            Assert.Contains("\"The program was added.\"", phone.Do("tap btnSave", "AddMyProgramActivity"));
            Assert.Contains("| Team lunch", phone.Do("tap My Program", "ProgramActivity"));
        }

        [Fact]
        public void AProgramsQuestionAndEvaluationAreAnswered()
        {
            using var phone = DeviceProcess.AtEventMenu();
            phone.Do("tap Program", "ProgramActivity");
            phone.Do("tap Opening keynote", "ProgramDetailsSlideActivity");
            phone.Do("tap Which topic", "ProgramQuestionsDetailsActivity");
            phone.Do("item lst_options 1", "ProgramQuestionsDetailsActivity");
            Assert.Contains("\"Message sent.\"", phone.Do("tap txt_sendresponse", "ProgramQuestionsDetailsActivity"));
            phone.Do("tap Success", "ProgramDetailsSlideActivity");
            phone.Do("tap Evaluation", "EvaluationActivity");
            phone.Do("item RatingBar 4", "EvaluationActivity");
            phone.Do("type EditText More live demos", "EvaluationActivity");
            Assert.Contains("\"Your evaluation was submitted.\"", phone.Do("tap SubmitResponce", "EvaluationActivity"));
            var answers = AnnasAnswers(1000);
            Assert.Contains(answers, a => (string)a["Kind"] == "ProgramQuestion" && a["OptionIds"].Values<int>().SequenceEqual(new[] { 2 }));
            Assert.Contains(answers, a => (string)a["Kind"] == "Evaluation" && (int)a["ItemId"] == 1 && (string)a["Text"] == "4");
            Assert.Contains(answers, a => (string)a["Kind"] == "Evaluation" && (int)a["ItemId"] == 2 && (string)a["Text"] == "More live demos");
        }
    }
}
