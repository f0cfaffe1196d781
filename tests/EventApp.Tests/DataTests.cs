using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EventApp.Core.HelperClasses;
using EventApp.Core.HelperClasses.UserStateAPI;
using EventApp.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using UserStateManagement.Standard.Model;
using Xunit;

namespace EventApp.Tests
{
    // The event's data as the app stores it: SQLClient on the database that DBFactory makes in the app's data folder.
    public class DataTests
    {
        const int EventId = 10;

        // A fresh data folder (the one Environment's Personal folder names) with the current app's database made.
        static string NewDatabase(Action<string> before = null)
        {
            var folder = Path.Combine(Path.GetTempPath(), "eventapp-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", folder);
            SQLClient.DisposeSQLClient(true);
            before?.Invoke(folder);
            DBFactory.Database().Wait();
            return folder;
        }

        [Fact]
        public void ANewSyncUpdatesProgramsAndParticipantsInPlaceAndKeepsTheUsersChoices()
        {
            NewDatabase();
            var api = new APIClient();
            string programs = @"{ 'DeletedPrograms': [], 'RequestTime': '2030-05-01T08:00:00', 'ProgramItems': [
                { 'Id': 1001, 'Title': 'TITLE', 'StartDate': '2030-06-10T11:00:00', 'Track': 'Workshops', 'EvaluationQuestionIds': [ 1, 2 ] },
                { 'Id': 1000, 'Title': 'Opening keynote', 'StartDate': '2030-06-10T09:00:00', 'Track': 'Main stage' } ] }";
            api.Program(JObject.Parse(programs.Replace("TITLE", "AI workshop")), EventId, string.Empty);
            SQLClient.getInstance().IsMyProgram(1001, 1, EventId);
            api.Program(JObject.Parse(programs.Replace("TITLE", "Building with AI")), EventId, string.Empty);

            var stored = SQLClient.getInstance().GetProgramList(EventId);
            Assert.Equal(new[] { "Opening keynote", "Building with AI" }, stored.Select(p => p.Title));
            Assert.Equal("1,2", stored[1].EQIDs);
            Assert.Equal(new[] { 1001 }, SQLClient.getInstance().GetMyProgramList(EventId).Select(p => p.Id));

            var participants = JObject.Parse(@"{ 'DeletedParticipants': [], 'RequestTime': '2030-05-01T08:00:00', 'Participants': [
                { 'Id': 100, 'FirstName': 'anna', 'LastName': 'berg' }, { 'Id': 101, 'FirstName': 'Ben', 'LastName': 'Okafor' } ] }");
            api.Patrticipants(participants, EventId);
            var anna = SQLClient.getInstance().GetItemFromParticipantList(100, EventId);
            anna.IsFavorite = true;
            SQLClient.getInstance().InsertOrReplaceParticipants(anna);
            api.Patrticipants(participants, EventId);

            Assert.Equal(new[] { "Anna", "Ben" }, SQLClient.getInstance().GetParticipants(EventId).Select(p => p.FirstName).OrderBy(n => n));
            Assert.Equal(new[] { 100 }, SQLClient.getInstance().GetParticipants(EventId, true).Select(p => p.ParticipantId));
        }

        [Fact]
        public void TheUserStateFromTheServiceMarksProgramsFavouritesAndNotesAndIsReadBack()
        {
            NewDatabase();
            SQLClient.getInstance().InsertBatchPrograms(new List<Programs>
            {
                new Programs { Id = 1000, programItemId = 1000, eventId = EventId, Title = "Opening keynote" },
                new Programs { Id = 1001, programItemId = 1001, eventId = EventId, Title = "Building with AI" },
            });
            SQLClient.getInstance().InsertBatchParticipants(new[] { 100, 101 }.Select(id => new Participants { eventId = EventId, ParticipantId = id }).ToList());

            var state = JsonConvert.DeserializeObject<EventUserStateResponse>(@"{ 'IsUpdated': true, 'PollingTime': 30, 'EventUserStateObject': {
                'Id': 'state-1', 'LastModified': '2030-06-01T10:00:00', 'MyPrograms': [ { 'Id': 1001 } ],
                'FavouriteParticipants': [ { 'Id': 101 } ], 'ParticipantNotes': [ { 'Id': 100, 'Note': 'Met at lunch' } ] } }");
            var localDb = new UserStateLocalDB();
            localDb.WriteUserStateToDB(state, EventId).Wait();

            Assert.Equal(new[] { 1001 }, SQLClient.getInstance().GetMyProgramList(EventId).Select(p => p.Id));
            Assert.Equal(30, localDb.GetPollingTimeInterval(EventId).Result);
            var read = localDb.ReadUserStateFromDB(EventId).Result;
            Assert.Equal("state-1", read.Id);
            Assert.Equal(new[] { 1001 }, read.MyPrograms.Select(p => p.Id));
            Assert.Equal(new[] { 101 }, read.FavouriteParticipants.Select(p => p.Id));
            Assert.Equal("Met at lunch", read.ParticipantNotes.Single(n => n.Id == 100).Note);
        }

        [Fact]
        public void AnOlderDatabaseIsCarriedOverWithItsRowsAndGetsTheNewTables()
        {
            var folder = NewDatabase(f =>
            {
                var old = Path.Combine(f, $"EventApp_{DBFactory.DBVersion - 1}_{LauncherPreferences.getInstance().GetCurrentAppId()}.sqlite");
                using (var conn = new SQLiteConnection(old))
                {
                    conn.CreateTable<Programs>();
                    conn.Insert(new Programs { Id = 1000, programItemId = 1000, eventId = EventId, Title = "Opening keynote" });
                }
            });

            Assert.Single(Directory.GetFiles(folder, "*.sqlite"));
            Assert.True(DBFactory.IsDBVersionChanged);
            Assert.Equal("Opening keynote", SQLClient.getInstance().GetProgramList(EventId).Single().Title);
            Assert.Empty(SQLClient.getInstance().GetParticipants(EventId));
        }
    }
}
