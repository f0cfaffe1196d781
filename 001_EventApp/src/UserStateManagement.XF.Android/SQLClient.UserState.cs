/*
 * Adds local SQLite storage to the partial SQLClient for several kinds of data. It reads
 * leaderboard participants and live-streaming info for one event, saves and clears live-streaming
 * rows, stores a user state record, clears a set of tables when a new user signs in, and builds
 * the schema. Each method that reads or writes rows locks the shared conn first, so calls from
 * different threads run one at a time. The queries need their tables to exist, and
 * CreateTableIfNotExists creates them on a fresh database.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;
using SQLite;

using EventApp.Core;
using EventApp.Core.Model;
using EventApp.Models;
using EventApp.Core.VirtualTableModels;

using Newtonsoft.Json;
using System.IO.Compression;
using RenleDex.Forms.Models;

namespace EventApp
{
    /// <summary>
    /// SQL client.
    /// </summary>
    public partial class SQLClient
    {
        public List<LeaderboardParticipant> GetLeaderboardParticipants(int eventId)
        {
            lock (conn)
            {
                // ToList runs the translated query while the lock is still held. If no row matches
                // eventId, an empty list is returned, not null.
                return conn.Table<LeaderboardParticipant>().Where(x =>
                    x.EventId == eventId).ToList();
            }
        }

        internal int SaveLiveStreamingInfo(LiveStreaming liveStreamingDto)
        {
            lock (conn)
            {
                // In sqlite-net, Insert returns the number of rows added, and that count is passed
                // back to the caller.
                return conn.Insert(liveStreamingDto);
            }
        }

        internal void DeleteLiveStreamingInfo()
        {
            lock (conn)
            {
                // This removes the live-streaming rows for every event, not just one.
                conn.DeleteAll<LiveStreaming>();
            }
        }
        internal LiveStreaming GetLiveStreamingInfoForEvent(int eventId)
        {
            lock (conn)
            {
                var streamingInfos = conn.Table<LiveStreaming>().Where(x => x.EventId == eventId).ToList();
                // If several rows share the EventId, only the first one read is returned, and the
                // query sets no order. If none match, the result is null.
                return streamingInfos.Count > 0 ? streamingInfos[0] : null;
            }
        }

        /// <summary>
        /// Gets the user state store.
        /// </summary>
        /// <returns>The user state store.</returns>
        /// <param name="eventId">Event identifier.</param>
        internal async Task<UserStateStore> getUserStateStore(int eventId)
        {

            // Runs the synchronous GetUserStateStore on a worker task, so an awaiting caller is
            // not blocked while it reads.
            return await Task.Factory.StartNew(() =>
            {
                return GetUserStateStore(eventId);
            });

        }

        /// <summary>
        /// Sets the user state store.
        /// </summary>
        /// <param name="userStateStore">User state store.</param>
        internal void SetUserStateStore(UserStateStore userStateStore)
        {
            lock (conn)
            {
                // InsertOrReplace overwrites the row that has the same primary key, so saving the
                // same store again updates it rather than adding a second row.
                conn.InsertOrReplace(userStateStore);
            }
        }

        /// <summary>
        /// For New User
        /// </summary>
        public void deleteTableForNewUser()
        {
            // Only these eleven tables are emptied. Tables such as AllEvents,
            // LeaderboardParticipant, LiveStreaming and UserStateStore keep their rows.
            lock (conn)
            {
                conn.DeleteAll<Programs>();
                conn.DeleteAll<Core.Model.ProgramQuestion>();
                conn.DeleteAll<Core.Model.ProgramQuestionResponse>();
                conn.DeleteAll<Dialogue>();
                conn.DeleteAll<NotificationOptions>();
                conn.DeleteAll<Brand>();
                conn.DeleteAll<BrandOptions>();
                conn.DeleteAll<Models.Notes>();
                conn.DeleteAll<EvaluationQuestion>();
                conn.DeleteAll<EvaluationQuestionAnswer>();
                conn.DeleteAll<Participants>();
            }
        }

        /// <summary>
        /// Creates the table if not exists.
        /// </summary>
        public void CreateTableIfNotExists()
        {

            // Need to create the table if the first table is not found
            if (conn.GetTableInfo("ApplicationInfo").Count == 0)
            {
                // Only ApplicationInfo is checked. If it already exists, nothing in this block
                // runs, so a database that has that table gets none of the tables below, even ones
                // it lacks.
                conn.CreateTable<ApplicationInfo>();
                conn.CreateTable<NewsFeeds>();
                conn.CreateTable<AllEvents>();
                conn.CreateTable<EventAdvertisements>();
                conn.CreateTable<MenuEvents>();
                conn.CreateTable<ParticipantInfo>();
                conn.CreateTable<Interests>();
                conn.CreateTable<NewsRSSFeeds>();
                conn.CreateTable<Programs>();
                conn.CreateTable<ProgramTrack>();
                conn.CreateTable<ProgramTags>();
                conn.CreateTable<ProgramCustomCategories>();
                conn.CreateTable<ProgramMedia>();
                conn.CreateTable<CustomCategories>();
                conn.CreateTable<CustomCategoryMedias>();
                conn.CreateTable<LinkedPrograms>();
                conn.CreateTable<Utility>();
                conn.CreateTable<Dialogue>();
                conn.CreateTable<NotificationOptions>();
                conn.CreateTable<Participants>();
                conn.CreateTable<Brand>();
                conn.CreateTable<BrandOptions>();
                conn.CreateTable<ParticipantInterest>();
                conn.CreateTable<Models.Notes>();
                conn.CreateTable<ImageArchive>();
                conn.CreateTable<EvaluationQuestion>();
                conn.CreateTable<ApplicationInstanceTags>();
                conn.CreateTable<EvaluationQuestionAnswer>();
                conn.CreateTable<PinnedFolder>();
                conn.CreateTable<MyTicket>();
                conn.CreateTable<UsageData>();
                conn.CreateTable<ChatMessage>();
                conn.CreateTable<ChatParticipant>();
                conn.CreateTable<RecentActivityCount>();
                conn.CreateTable<MyInformation>();
                conn.CreateTable<LeaderboardParticipant>();

                conn.CreateTable<EventGamificationRule>();
                conn.CreateTable<MyGamificationRank>();
                conn.CreateTable<EventLeaderboard>();
                conn.CreateTable<ParticipantGamificationPoint>();
                conn.CreateTable<Core.Model.ProgramQuestion>();
                conn.CreateTable<ProgramQuestionOption>();
                conn.CreateTable<Core.Model.ProgramQuestionResponse>();
                conn.CreateTable<LiveStreaming>();
                conn.CreateTable<ScaleStatementDimensions>();
                conn.CreateTable<Core.Model.UserStateStore>();
                // Full-text search tables are built by a static helper on the same connection,
                // after the regular tables.
                SQLClient.CreateFTSTables(conn);
            }
        }

    }
}
