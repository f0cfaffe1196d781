/*
 * Wraps one SQLite connection that serves as the app's local cache, shared through a lazily
 * created static client that opens the database at DBFactory.dbPath. Most instance methods lock on
 * that connection and then run one or more insert, update, query or delete calls against model
 * tables. Full-text search takes three steps: CreateFTSTables makes two fts5 tables, FillFTS
 * copies one event's rows into them from several source tables, and SearchFTS runs MATCH queries
 * against them. FillFTS must therefore run after the source tables are loaded and before any
 * search. Most lookups return the first matching row or null, and the delete methods clear whole
 * tables or rows picked by a flag or id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using EventApp;
using EventApp.Models;
using EventApp.Core.HelperClasses;
using EventApp.Core.VirtualTableModels;

namespace EventApp
{
    /// <summary>
    /// Database helper class. Performs all operations with the SQLite database
    /// </summary>
    public partial class SQLClient
    {

        /// <summary>
        /// The connection every method uses, and also the object each method locks on. It stays
        /// null when opening fails in the constructor, and getInstance reads that as a reason to
        /// build a new client.
        /// </summary>
        protected SQLiteConnection conn;
        /// <summary>
        /// The cached client that getInstance hands out; DisposeSQLClient clears it.
        /// </summary>
        private static SQLClient Instance;

        /// <summary>
        /// Date format rules of the en-US culture, fixed no matter what culture the device uses.
        /// </summary>
        System.Globalization.DateTimeFormatInfo fmt = new System.Globalization.CultureInfo(
                               "en-US").DateTimeFormat;

        public SQLClient()
        {
            try
            {
                // Set before the attempt, so a failed open leaves conn null rather than holding an
                // older value.
                conn = null;

                // The second argument tells sqlite-net to store DateTime values as ticks.
                conn = new SQLiteConnection(DBFactory.dbPath, true);
            }
            catch (Exception er)
            {

                // The error is logged and not rethrown, so the client still exists with a null
                // conn and the next getInstance call tries again.
                Logger.PrintErrorMessage("SQlClient Error : " + er.Message);
            }
        }

        public static SQLClient getInstance()
        {
            // A client whose open failed gets replaced. For example, if the first open threw, the
            // next call builds a fresh SQLClient instead of returning one that cannot query.
            if (Instance == null || Instance.conn == null)
            {
                Instance = new SQLClient();
            }
            return Instance;
        }

        /// <summary>
        /// With dispose false, only the cached reference is dropped and the connection is not
        /// closed; the next getInstance opens a new one.
        /// </summary>
        public static void DisposeSQLClient(bool dispose = false)
        {
            if (dispose)
            {
                if (Instance != null && Instance.conn != null)
                {
                    Instance.conn.Close();
                    Instance.conn.Dispose();
                }
            }
            // Cleared whatever the flag, so the next getInstance always builds a new client.
            Instance = null;
        }

        public List<ProgramVT> SearchFTS(string keyword)
        {
            keyword = keyword.Trim();
            // Input that is only whitespace returns an empty list without touching the database.
            if (keyword.Length == 0)
                return new List<ProgramVT>();
            // Each space-separated term is wrapped in double quotes, with inner quotes doubled, so
            // fts5 reads it as a literal string and not as query syntax. For example, " jazz
            // night " gives the two terms "jazz" and "night".
            var quotedTerms = keyword.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(term => "\"" + term.Replace("\"", "\"\"") + "\"");
            // Continuing the example, this gives NEAR("jazz" "night"*): every term must appear
            // within fts5's NEAR distance of the others, and the trailing * makes only the last
            // term a prefix match.
            var matchExpression = $"NEAR({String.Join(" ", quotedTerms)}*)";

            // The same expression is matched against the TagName column of the tag search table.
            var matchedInterests = conn.Query<ApplicationInstanceTagsVT>("SELECT * FROM ApplicationInstanceTagsvt WHERE ApplicationInstanceTagsvt MATCH ?", matchExpression);

            // The matched tag ids become a literal IN list; ids 3 and 7 give "IN (3, 7)". With no
            // matches the list is "IN ()", which SQLite accepts and which matches nothing.
            var tagResults = conn.Query<ProgramTags>($"Select * FROM ProgramTags WHERE tagId IN ({String.Join(", ", matchedInterests.Select(item => item.Id))})");

            // The returned rows come only from programsvt, searched through its Title,
            // Description, FirstName and LastName columns.
            return conn.Query<ProgramVT>("SELECT * FROM programsvt WHERE programsvt MATCH ?", matchExpression);
        }

        // The full-text tables that SearchFTS reads and FillFTS fills.
        public static void CreateFTSTables(SQLiteConnection conn)
        {
            // UNINDEXED columns are stored but not searched. FillFTS inserts by position, so its
            // SELECT column order must follow this column list exactly.
            conn.Execute("CREATE VIRTUAL TABLE IF NOT EXISTS programsvt USING fts5(type UNINDEXED, dialogueType UNINDEXED, programItemId UNINDEXED, Title, Description, IconUrl UNINDEXED, StartDate UNINDEXED, FirstName, LastName)");
            conn.Execute("CREATE VIRTUAL TABLE IF NOT EXISTS ApplicationInstanceTagsvt USING fts5(Id UNINDEXED, TagName)");
        }

        public void FillFTS(int eventId)
        {
            lock (conn)
            {
                // Clears the previous contents first, so each call fully replaces the search data
                // with the given event's rows.
                conn.Execute("DELETE FROM programsvt");
                // The first column is a type code: 0 programs, 1 custom categories, 2
                // participants, 3 dialogue, 4 MyInformation. The second column is always 0, and
                // unused text slots are filled with empty strings.
                conn.Execute("INSERT INTO programsvt SELECT 0, 0, programItemId, Title, Description, FeaturedImageUrl, StartDate, '', '' FROM Programs WHERE eventId = ?", eventId);
                conn.Execute("INSERT INTO programsvt SELECT 1, 0, customCategoryItemId, Name, Description, IconUrl, 0, '', '' FROM CustomCategories WHERE eventId = ?", eventId);
                // For participants, the title goes into the Description slot and the names into
                // FirstName and LastName, so searching by name or by job title both hit.
                conn.Execute("INSERT INTO programsvt SELECT 2, 0, ParticipantId, '', Title, IconUrl, 0, FirstName, LastName FROM Participants WHERE eventId = ?", eventId);
                // Only top-level dialogue items (ParentQuestionnaireId 0) that are not
                // questionnaires are indexed; Created fills the StartDate slot.
                conn.Execute("INSERT INTO programsvt SELECT 3, 0, NotificationId, Title, Description, ThumbnailUrl, Created, '', '' FROM Dialogue WHERE eventId = ? AND ParentQuestionnaireId = 0 AND NotificationType != 'Questionnaire'", eventId);
                // MyInformation has no event filter, so all of its rows are indexed for every
                // event.
                conn.Execute("INSERT INTO programsvt SELECT 4, 0, Id, KeyValue, KeyInformation, '', 0, '', '' FROM MyInformation");
                conn.Execute("DELETE FROM ApplicationInstanceTagsvt");
                // Tags are chosen by ApplicationInstanceId, the same id passed in as eventId.
                conn.Execute("INSERT INTO ApplicationInstanceTagsvt SELECT Id, TagName FROM ApplicationInstanceTags WHERE ApplicationInstanceId = ?", eventId);
            }
        }


        public int SaveApplicationInfo(ApplicationInfo applicationInfo)
        {
            lock (conn)
            {
                // sqlite-net's Insert returns the number of rows added.
                return conn.Insert(applicationInfo);
            }
        }

        public ApplicationInfo GetApplicationInfo()
        {
            lock (conn)
            {
                try
                {
                    List<ApplicationInfo> lstAppInfo = conn.Table<ApplicationInfo>().ToList();
                    // Only the first stored row counts. Any exception, such as a missing table,
                    // gives null.
                    return lstAppInfo.Count > 0 ? lstAppInfo[0] : null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public int SaveAllEvents(AllEvents allEvents)
        {
            lock (conn)
            {
                return conn.Insert(allEvents);
            }
        }

        public int UpdateAllEvents(AllEvents allEvents)
        {
            lock (conn)
            {
                return conn.Update(allEvents);
            }
        }

        public List<AllEvents> GetAllEvents()
        {
            lock (conn)
            {
                // The CASE puts rows whose RequiresApplicationCode is null or not equal to the
                // empty string in group 0 and the rest in group 1. Within a group, rows sort by
                // that column descending, case-insensitively, then by SortOrder.
                return conn.Query<AllEvents>("SELECT * FROM AllEvents ORDER BY case when [RequiresApplicationCode] is null or [RequiresApplicationCode] !='' then 0 else 1 end, [RequiresApplicationCode] COLLATE NOCASE desc,SortOrder;");
            }
        }

        public int RemoveCodeEvent()
        {
            lock (conn)
            {
                List<AllEvents> results;
                // Finds every row flagged as needing a code, but only the first one is cleared.
                results = conn.Table<AllEvents>().Where(c => c.RequiresApplicationCode == true).ToList();

                if (results != null && results.Count > 0)
                {
                    AllEvents appObj = results[0];
                    appObj.RequiresApplicationCode = false;
                    return conn.Update(appObj);
                }
            }
            // Returns 0 when no row was flagged, or the count that Update reports otherwise.
            return 0;
        }

        public void deleteAllEvents()
        {
            lock (conn)
            {
                conn.DeleteAll<AllEvents>();
            }
        }

        public void deleteAllEventsWithoutCode()
        {
            lock (conn)
            {
                // Query runs the DELETE and returns no rows. The bool column is stored as 0 or 1,
                // which is why the filter compares with 0.
                conn.Query<AllEvents>("Delete from AllEvents where RequiresApplicationCode=0", new object[0]);
            }
        }

        public void deleteEventWithCode()
        {
            lock (conn)
            {
                conn.Query<AllEvents>("Delete from AllEvents where RequiresApplicationCode=1", new object[0]);
            }
        }

        public void deleteEvent(int eventID)
        {
            lock (conn)
            {
                // Removes every row with that ListApplicationId.
                conn.Query<AllEvents>("Delete from AllEvents where ListApplicationId=" + eventID, new object[0]);
            }
        }

        public AllEvents GetItem(int listAppId)
        {
            lock (conn)
            {
                // Returns only the first row with the id, or null when none exists.
                var results = conn.Table<AllEvents>().Where(c => c.ListApplicationId == listAppId).ToList();
                if (results.Count > 0)
                {
                    return results[0];
                }
                return null;
            }
        }

        public int SaveInterest(Interests interest)
        {
            lock (conn)
            {
                return conn.Insert(interest);
            }
        }
        /// <summary>
        /// Replaces the whole ParticipantInterest table, not just this participant's rows, with one
        /// row per selected title.
        /// </summary>
        public void UpdateInterest(int participantId, List<string> selectInterests, int EventId)
        {
            lock (conn)
            {
                // Deletes rows for every participant and event before inserting.
                conn.DeleteAll<ParticipantInterest>();

                for (int i = 0; i < selectInterests.Count; i++)
                {
                    ParticipantInterest pInitr = new ParticipantInterest();
                    pInitr.EventId = EventId;
                    pInitr.participantId = participantId;
                    // Ids are list positions, so ["Music", "Art"] gives Ids 0 and 1. An empty list
                    // leaves the table empty.
                    pInitr.Id = i;
                    pInitr.title = selectInterests[i];

                    conn.Insert(pInitr);
                }
            }
        }

        public List<Interests> GetAllInterest(int eventId)
        {
            lock (conn)
            {
                // The event's interests, sorted by Name.
                return conn.Table<Interests>().Where(c => c.EventId == eventId).OrderBy(c => c.Name).ToList();
            }
        }

        public List<ApplicationInstanceTags> GetAllTagsForEvent(int eventId)
        {
            lock (conn)
            {
                // Tags whose ApplicationInstanceId equals the event id, sorted by TagName.
                return conn.Table<ApplicationInstanceTags>().Where(c => c.ApplicationInstanceId == eventId).OrderBy(c => c.TagName).ToList();
            }
        }

        public int SaveAllEventsAdvertisements(EventAdvertisements listAdvertisements)
        {
            lock (conn)
            {
                return conn.Insert(listAdvertisements);
            }
        }
        public int SaveMenuEvents(MenuEvents listApplication)
        {
            lock (conn)
            {
                return conn.Insert(listApplication);
            }
        }
        public MenuEvents GetAllMenuEvents()
        {
            lock (conn)
            {
                try
                {
                    // Sorts by date with the newest first and returns that row, or null when the
                    // table is empty or the read throws.
                    List<MenuEvents> lstMenuEvent = conn.Table<MenuEvents>().OrderByDescending(c => c.date).ToList();
                    return lstMenuEvent.Count > 0 ? lstMenuEvent[0] : null;
                }
                catch (Exception)
                {
                    return null;
                }

            }
        }
        public MenuEvents GetItemFromMenuEventList(int listAppId)
        {
            lock (conn)
            {
                var results = conn.Table<MenuEvents>().Where(c => c.Id == listAppId).ToList();
                if (results.Count > 0)
                {
                    return results[0];
                }
                return null;
            }
        }

        public int SavePinnedFolder(PinnedFolder pinnedFolder)
        {
            lock (conn)
            {
                return conn.Insert(pinnedFolder);
            }
        }
        public int UpdatePinnedFolder(PinnedFolder pinnedFolder)
        {
            lock (conn)
            {
                return conn.Update(pinnedFolder);
            }
        }

        public List<PinnedFolder> GetAllPinnedFolders()
        {
            List<PinnedFolder> data = new List<PinnedFolder>();

            lock (conn)
            {
                // Rows are sorted by Name in memory after the query.
                return conn.Query<PinnedFolder>("SELECT * FROM PinnedFolder")?.OrderBy(x => x.Name).ToList();
            }
        }

        public PinnedFolder GetPinnedFolder(int id)
        {
            lock (conn)
            {
                var results = conn.Table<PinnedFolder>().Where(c => c.Id == id).ToList();
                if (results.Count > 0)
                {
                    return results[0];
                }
                return null;
            }
        }

        public void deleteMenuEvents()
        {
            lock (conn)
            {
                conn.DeleteAll<MenuEvents>();
            }
        }

        public int UpdateMenuEvents(MenuEvents me)
        {
            lock (conn)
            {
                // Takes the first stored row with no filter, so the table is treated as holding a
                // single current menu event.
                List<MenuEvents> results = conn.Table<MenuEvents>().ToList();
                if (results != null && results.Count > 0)
                {
                    MenuEvents appObj = results[0];
                    // Every listed field, including Id, is copied from the argument onto the
                    // stored row before Update.
                    appObj.Id = me.Id;
                    appObj.IsCurrent = me.IsCurrent;
                    appObj.RequiresApplicationCode = me.RequiresApplicationCode;
                    appObj.Name = me.Name;
                    appObj.Description = me.Description;
                    appObj.ListLogoUrl = me.ListLogoUrl;
                    appObj.IsMultiInstanceApplication = me.IsMultiInstanceApplication;
                    appObj.SortOrder = me.SortOrder;
                    appObj.EnableNewsFeeds = me.EnableNewsFeeds;
                    appObj.EnableMyProgram = me.EnableMyProgram;
                    appObj.EnableActivityFeeds = me.EnableActivityFeeds;
                    appObj.EnableProgram = me.EnableProgram;
                    appObj.EnableInformation = me.EnableInformation;
                    appObj.EnableDialogue = me.EnableDialogue;
                    appObj.EnableParticipantList = me.EnableParticipantList;
                    appObj.EnableUserEditedParticipant = me.EnableUserEditedParticipant;
                    appObj.Latitude = me.Latitude;
                    appObj.Longitude = me.Longitude;
                    appObj.Address = me.Address;
                    appObj.City = me.City;
                    appObj.StartDate = me.StartDate;
                    appObj.EndDate = me.EndDate;
                    appObj.RequiresNameToJoin = me.RequiresNameToJoin;
                    appObj.date = me.date;
                    appObj.eventCode = me.eventCode;

                    return conn.Update(appObj);
                }
            }
            // Returns 0 when there is no stored row to update.
            return 0;
        }

        public void deleteInterest()
        {
            lock (conn)
            {
                conn.DeleteAll<Interests>();
            }
        }
        /// <summary>
        /// Clears only the event list tables: advertisements, menu events and the event list.
        /// </summary>
        public void delete()
        {
            lock (conn)
            {
                conn.DeleteAll<EventAdvertisements>();
                conn.DeleteAll<MenuEvents>();
                conn.DeleteAll<AllEvents>();
            }
        }
        /// <summary>
        /// Clears the listed model tables. The full-text tables and ApplicationInstanceTags are not
        /// in this list, so FillFTS is needed to refresh search data.
        /// </summary>
        public void deleteAll()
        {
            lock (conn)
            {
                conn.DeleteAll<NewsFeeds>();
                conn.DeleteAll<ApplicationInfo>();
                conn.DeleteAll<AllEvents>();
                conn.DeleteAll<EventAdvertisements>();
                conn.DeleteAll<MenuEvents>();
                conn.DeleteAll<ParticipantInfo>();
                conn.DeleteAll<Interests>();
                conn.DeleteAll<NewsRSSFeeds>();
                conn.DeleteAll<Programs>();
                conn.DeleteAll<ProgramTrack>();
                conn.DeleteAll<ProgramCustomCategories>();
                conn.DeleteAll<ProgramMedia>();
                conn.DeleteAll<CustomCategories>();
                conn.DeleteAll<CustomCategoryMedias>();
                conn.DeleteAll<LinkedPrograms>();
                conn.DeleteAll<Utility>();
                conn.DeleteAll<Dialogue>();
                conn.DeleteAll<NotificationOptions>();
                conn.DeleteAll<Participants>();
                conn.DeleteAll<Brand>();
                conn.DeleteAll<BrandOptions>();
                conn.DeleteAll<ParticipantInterest>();
                conn.DeleteAll<Notes>();
                conn.DeleteAll<ImageArchive>();
                conn.DeleteAll<EvaluationQuestion>();
                conn.DeleteAll<EvaluationQuestionAnswer>();
                conn.DeleteAll<PinnedFolder>();
            }
        }

        public void deleteApplicationInfo()
        {
            lock (conn)
            {
                CreateTableIfNotExists();
                conn.DeleteAll<ApplicationInfo>();
            }
        }
        public void deletePinnedFolders()
        {
            lock (conn)
            {
                conn.DeleteAll<PinnedFolder>();
            }
        }

        public int SaveParticipantInfo(ParticipantInfo participantInfo)
        {
            lock (conn)
            {
                return conn.Insert(participantInfo);
            }
        }
        public int SaveOrUpdateParticipantInfo(ParticipantInfo participantInfo)
        {
            lock (conn)
            {
                // InsertOrReplace overwrites any row that has the same primary key, otherwise it
                // adds one.
                return conn.InsertOrReplace(participantInfo);
            }
        }
        public ParticipantInfo GetParticipantInformation()
        {
            lock (conn)
            {
                // Returns a new empty object, not null, when no participant is stored; callers get
                // the first row otherwise.
                ParticipantInfo participant = new ParticipantInfo();

                List<ParticipantInfo> data = conn.Table<ParticipantInfo>().ToList();
                if (data.Any())
                {
                    participant = data.FirstOrDefault();
                }

                return participant;
            }
        }
        public void deleteParticipant()
        {
            lock (conn)
            {
                conn.DeleteAll<ParticipantInfo>();
            }
        }

        //newsfeed and rss
        public int SaveNewsFeed(NewsFeeds newsFeeds)
        {
            lock (conn)
            {
                return conn.Insert(newsFeeds);
            }
        }
        public int UpdateNewsFeed(NewsFeeds newsFeeds)
        {
            lock (conn)
            {
                return conn.Update(newsFeeds);
            }
        }

        public List<NewsFeeds> GetNewFeeds(int eventId)
        {
            lock (conn)
            {
                // Feeds for one event, in SortOrder.
                return conn.Table<NewsFeeds>().Where(c => c.eventId == eventId).OrderBy(c => c.SortOrder).ToList();
            }
        }
        public NewsFeeds GetNewFeed(int feedId)
        {
            lock (conn)
            {
                lock (conn)
                {
                    // The first feed with that feedId, or null.
                    var results = conn.Table<NewsFeeds>().Where(c => c.feedId == feedId).ToList();

                    if (results.Count > 0)
                    {
                        return results[0];
                    }
                    return null;
                }
            }
        }

        public void deleteNewsFeed()
        {
            lock (conn)
            {
                conn.DeleteAll<NewsFeeds>();
            }
        }

        public int SaveAllNewsRSSFeed(List<NewsRSSFeeds> newsRSSFeed)
        {
            lock (conn)
            {
                // The true argument makes sqlite-net insert all items in one transaction, and it
                // returns the number of rows added.
                return conn.InsertAll(newsRSSFeed, true);
            }
        }
        public int SaveNewsRSSFeed(NewsRSSFeeds newsRSSFeed)
        {
            lock (conn)
            {
                return conn.Insert(newsRSSFeed);
            }
        }

        public List<NewsRSSFeeds> GetNewsRSSFeed(int feedId, int eventId)
        {
            lock (conn)
            {
                // Items must match both the event and the feed.
                return conn.Table<NewsRSSFeeds>().Where(t => t.eventId == eventId && t.feedId == feedId).ToList();
            }
        }
        public NewsRSSFeeds GetItemNewsRSSFeed(string guid)
        {
            lock (conn)
            {
                // Looks up an item by its RSS guid and returns the first match or null.
                var results = conn.Table<NewsRSSFeeds>().Where(c => c.itemguid == guid).ToList();
                if (results.Count > 0)
                {
                    return results[0];
                }
                return null;
            }
        }

    }
}
