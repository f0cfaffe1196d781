/*
 * Provides local SQLite storage on the shared conn connection for event advertisements,
 * participant notes, tickets, usage data, personal information and gamification rules, points and
 * leaderboards. Most methods take a lock on conn, so only one thread works on the connection at a
 * time. Because C# locks are re-entrant, a method that holds the lock, such as InsertNotes or
 * SaveEventGamificationRules, can still call other locking methods here. Usage data leaves in
 * batches: Fetch50UsageData returns up to 50 rows with their ids, and RemoveUsageData deletes rows
 * by those ids. Saving a leaderboard reads the old state, carries over points not yet synced with
 * the server, deletes the old rows and then writes the new leaderboard with its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace EventApp
{
    public partial class SQLClient
    {
        public List<EventApp.Models.EventAdvertisements> GetAllEventAdvertisement(string eventId)
        {
            lock (conn)
            {
                // ApplicationId is compared with the string passed as eventId, so callers must
                // pass the same text form that is stored in that column.
                return conn.Table<EventApp.Models.EventAdvertisements>().Where(c => c.ApplicationId == eventId).ToList();
            }
        }
        public void deleteAdvtByApplicationId(int ApplicationId)
        {
            lock (conn)
            {

                // The DELETE statement runs through Query, and its empty result list is thrown
                // away. Only the rows removed from the table matter.
                conn.Query<EventApp.Models.EventAdvertisements>("Delete from EventAdvertisements where ApplicationId=?", ApplicationId);

            }
        }

        public int SaveNotes(EventApp.Models.Notes Notes_)
        {
            lock (conn)
            {

                return conn.Insert(Notes_);

            }
        }

        /// <summary>
        /// Builds a new unread note and stores it through SaveNotes. It returns the note's NoteId
        /// as it stands after the insert, or 0 if anything throws, after logging the message.
        /// </summary>
        public int InsertNotes(string notesDescription, int eventId, int participantId, DateTime currentDate)
        {
            lock (conn)
            {
                try
                {
                    EventApp.Models.Notes notes = new EventApp.Models.Notes();

                    notes.EventId = eventId;
                    notes.ParticipantId = participantId;
                    notes.CurrentDate = currentDate;
                    notes.NoteDescription = notesDescription;
                    notes.IsRead = false;

                    // This call locks conn again while the lock is already held. The lock is
                    // re-entrant, so the same thread does not block itself.
                    SaveNotes(notes);
                    return notes.NoteId;
                }
                catch (Exception ex)
                {
                    Logger.PrintErrorMessage("Insert Notes Error: " + ex.Message);
                    return 0;
                }

            }
        }

        /// <summary>
        /// Only the first note with this noteId is changed. IsRead keeps its stored value. The
        /// method returns 0 both when no note matches and when an exception occurs, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public int UpdateNotes(int noteId, string notesDescription, int eventId, int participantId, DateTime currentDate)
        {
            try
            {
                var enu = conn.Table<EventApp.Models.Notes>().Where(c => c.NoteId == noteId).ToList();
                if (enu != null && enu.Count > 0)
                {
                    EventApp.Models.Notes notes = enu[0];

                    notes.EventId = eventId;
                    notes.ParticipantId = participantId;
                    notes.CurrentDate = currentDate;
                    notes.NoteDescription = notesDescription;
                    conn.Update(notes);
                    return notes.NoteId;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Logger.PrintErrorMessage("Update Notes Error: " + ex.Message);
                return 0;
            }
        }

        public List<EventApp.Models.Notes> GetNotesList(int eventId, int participantId)
        {
            lock (conn)
            {
                // Sorting newest first by CurrentDate means element 0 of the result is the most
                // recent note for this event and participant.
                return (from i in conn.Table<EventApp.Models.Notes>()
                                        where i.EventId == eventId && i.ParticipantId == participantId
                                        orderby i.CurrentDate descending
                                        select i).ToList();
            }
        }

        /// <summary>
        /// A note is returned only if all three ids match. For example, a correct noteId combined
        /// with a different participantId gives null.
        /// </summary>
        public EventApp.Models.Notes GetNoteById(int eventId, int participantId, int noteId)
        {
            lock (conn)
            {
                var response = conn.Table<EventApp.Models.Notes>().Where(c => c.EventId == eventId && c.ParticipantId == participantId && c.NoteId == noteId).ToList();

                if (response.Count > 0)
                    return response[0];
                else
                    return null;
            }
        }

        public void deleteNotesById(int noteId)
        {
            lock (conn)
            {

                conn.Query<EventApp.Models.Notes>("Delete from Notes where NoteId =?", noteId);

            }
        }

        /// <summary>
        /// Sets IsRead on the first note with this id and returns Update's row count, normally 1.
        /// It returns 0 when no note has that id.
        /// </summary>
        public int NoteIsRead(int noteId)
        {
            lock (conn)
            {
                var response = conn.Table<EventApp.Models.Notes>().Where(c => c.NoteId == noteId).ToList();

                if (response != null && response.Count > 0)
                {
                    Models.Notes note = response[0];

                    note.IsRead = true;

                    return conn.Update(note);
                }
                else
                {
                    return 0;
                }
            }
        }

        public int SaveMyTicket(Core.Model.MyTicket myTicket, int eventId)
        {
            lock(conn)
            {
                // EventId is written onto the caller's object before saving. InsertOrReplace then
                // overwrites any existing row with the same primary key.
                myTicket.EventId = eventId;
                return conn.InsertOrReplace(myTicket);
            }
        }

        public Core.Model.MyTicket GetMyTicket(int eventId)
        {
            lock(conn)
            {
                // Returns null when no ticket is stored for the event.
                return conn.Table<EventApp.Core.Model.MyTicket>().Where(x => x.EventId == eventId).FirstOrDefault();
            }
        }

        //Save Usage Data
        internal int SaveUsageData(Core.Model.UsageData uData)
        {
            lock (conn)
            {
                return conn.Insert(uData);
            }
        }

        //return only 50
        internal UsageDataContainer Fetch50UsageData()
        {
            lock (conn)
            {
                UsageDataContainer container = new UsageDataContainer();
                // Take without an ordering returns whichever 50 rows SQLite produces first, so a
                // batch is not guaranteed to hold the oldest rows.
                container.UsageData = conn.Table<Core.Model.UsageData>().Take(50).ToArray();
                if (container.UsageData != null && container.UsageData.Length > 0)
                {

                    // Ids holds the same rows' Id values in the same order, ready to be passed to
                    // RemoveUsageData once the batch has been handled.
                    container.Ids = container.UsageData.Select(a => a.Id).ToArray();

                    return container;
                }
                // An empty table gives null rather than an empty container, so callers must check
                // for null.
                return null;
            }


        }

        //Remove successfull uploaded usage data from database
        internal void RemoveUsageData(int[] ids)
        {

            lock (conn)
            {
                // Builds one placeholder per id. For example, ids {4, 7, 9} produce "Delete from
                // UsageData where Id in (?,?,?)" with 4, 7 and 9 bound in that order.
                var idsstring = string.Join(",", ids.Select(id => "?"));
                conn.Execute(string.Format("Delete from UsageData where Id in ({0})", idsstring), ids.Cast<object>().ToArray());
            }

        }

        public List<Models.MyInformation> GetMyInformation(int participantId)
        {

            lock (conn)
            {
                return conn.Table<EventApp.Models.MyInformation>().Where(c => c.participantId == participantId).ToList();
            }
        }

        public int SaveMyInformation(Models.MyInformation myInformation)
        {
            lock (conn)
            {
                return conn.Insert(myInformation);
            }
        }

        public void deleteAllMyInformation()
        {
            lock (conn)
            {
                conn.DeleteAll<Models.MyInformation>();
            }
        }

        public int UpdateMyInformationDatetime(int id, DateTime time)
        {
            lock (conn)
            {
                // The id parameter is matched against Utility.eventId. Only the first matching
                // Utility row gets the new MyInformationDateTime, and 0 is returned when none
                // matches.
                var enu = conn.Table<EventApp.Models.Utility>().Where(c => c.eventId == id).ToList();
                if (enu != null && enu.Count > 0)
                {
                    EventApp.Models.Utility utility = enu[0];

                    utility.MyInformationDateTime = time;

                    return conn.Update(utility);

                }
                else
                {
                    return 0;
                }
            }
        }

        public int SaveEventGamificationRules(List<EventGamificationRule> eventRules, int eventId)
        {
            lock (conn)
            {
                try
                {
                    // The Select changes each rule object in place, and ToList forces it to run,
                    // so every incoming rule carries eventId before the insert.
                    eventRules = eventRules.Select(x => { x.EventId = eventId; return x; }).ToList();

                    // All rules already stored for the event are deleted first, so the new list
                    // replaces the old set rather than being merged with it.
                    List<EventGamificationRule> oldRules = GetEventGamificationRules(eventId);
                    if (oldRules != null && oldRules.Count > 0)
                    {
                        conn.DeleteAll(oldRules);
                    }
                    // The true argument runs the inserts in one transaction. The method returns 1
                    // on success and 0 on any exception.
                    conn.InsertAll(eventRules, true);
                    return 1;
                }
                catch (Exception)
                {

                    return 0;
                }



            }
        }
        public List<EventGamificationRule> GetEventGamificationRules(int eventId)
        {
            lock (conn)
            {
                return conn.Table<EventGamificationRule>().Where(x => x.EventId == eventId).ToList();
            }

        }
        public async Task<int> SaveMyGamificationRank(EventLeaderboard myGamificationRank)
        {
            lock (conn)
            {
                try
                {
                    // The recursive InsertOrReplaceWithChildren from SQLiteNetExtensions writes
                    // the leaderboard together with its related child objects. The method is async
                    // but awaits nothing, so it runs synchronously.
                    conn.InsertOrReplaceWithChildren(myGamificationRank, true);
                    return 1;
                }
                catch (Exception)
                {

                    return 0;
                }
            }
        }

        public int UpdateMyGamificationRank(EventLeaderboard myGamificationRank)
        {
            lock (conn)
            {
                return conn.Update(myGamificationRank);
            }
        }

        /// <summary>
        /// Replaces the stored leaderboard for an event while keeping points that have not yet been
        /// synced.
        /// </summary>
        public async Task<int> SaveOrUpdateEventLeaderboard(Core.Model.EventLeaderboard myGamificationRank, int eventId)
        {
            var oldRank = GetEventLeaderBoard(eventId);

            var participantEventPoints = GetParticipantEventPoints(eventId);

            if (participantEventPoints != null && participantEventPoints.Count > 0)
            {
               // Points with SynchedWithServer false are appended to the new rank's
               // MyRank.ParticipantGamificationPoints, so they are saved along with the new
               // leaderboard.
               var unSynchedPoints = participantEventPoints.Where(x => !x.SynchedWithServer).ToList();
                if(unSynchedPoints!=null && unSynchedPoints.Count>0)
                {
                   myGamificationRank.MyRank.ParticipantGamificationPoints.AddRange( unSynchedPoints);

                }

                // All of the event's point rows are deleted, including the synced ones. For
                // example, with 3 stored points of which 1 is unsynced, all 3 rows go and only
                // that 1 is carried into the new rank.
                conn.DeleteAll(participantEventPoints);
            }

            if (oldRank != null)
            {
                try
                {
                    // The old MyRank row is deleted before its leaderboard. Exceptions in either
                    // delete are swallowed, so the save still goes ahead.
                    conn.Delete(oldRank.MyRank);
                    conn.Delete(oldRank);
                }
                catch (Exception ex) { }
            }

            return await SaveMyGamificationRank(myGamificationRank);


        }

        public EventLeaderboard GetEventLeaderBoard(int eventId)
        {

            lock (conn)
            {
                var leaderBoards = conn.Table<EventLeaderboard>();
                if (leaderBoards != null && leaderBoards.Count() > 0)
                {
                   // Every leaderboard is loaded into memory just to check whether this event has
                   // one before the fetch with children.
                   var match = leaderBoards.ToList().Find(x => x.EventId == eventId);
                    if(match!=null)
                    {
                        // GetWithChildren looks the leaderboard up using eventId as its primary
                        // key value and loads its related objects recursively.
                        return conn.GetWithChildren<EventLeaderboard>(eventId,true);

                    }
                    else
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
        }

        public int SaveParticipantEventPoints(ParticipantGamificationPoint participantEventPoint)
        {
            lock (conn)
            {
                return conn.Insert(participantEventPoint);
            }
        }
        public int UpdateParticipantEventPoints(ParticipantGamificationPoint participantEventPoint)
        {
            lock (conn)
            {
                return conn.Update(participantEventPoint);
            }

        }

        /// <summary>
        /// Returns the first point that matches rule, item and event, or null. The overload below
        /// ignores ItemId.
        /// </summary>
        public Core.Model.ParticipantGamificationPoint GetParticipantEventPoint(int ruleId, string itemId, int eventId)
        {

            lock (conn)
            {
                var enu = conn.Table<EventApp.Core.Model.ParticipantGamificationPoint>().Where(x => x.RuleId == ruleId&&x.ItemId.Equals(itemId) && x.EventId == eventId).ToList();
                return (enu != null && enu.Count > 0) ? enu[0] : null;
            }
        }
        public Core.Model.ParticipantGamificationPoint GetParticipantEventPoint(int ruleId, int eventId)
        {

            lock (conn)
            {
                var enu = conn.Table<EventApp.Core.Model.ParticipantGamificationPoint>().Where(x => x.RuleId == ruleId  && x.EventId == eventId).ToList();
                return (enu != null && enu.Count > 0) ? enu[0] : null;
            }
        }

        public List<Core.Model.ParticipantGamificationPoint> GetParticipantAllEventPoints()
        {

            lock (conn)
            {
                var data = conn.Table<EventApp.Core.Model.ParticipantGamificationPoint>().ToList();
                // An empty table gives null instead of an empty list, and
                // GetParticipantEventPoints below does the same, so callers must check for null.
                return (data != null && data.Count > 0) ? data : null;
            }
        }
        public List<Core.Model.ParticipantGamificationPoint> GetParticipantEventPoints(int eventId)
        {

            lock (conn)
            {
                var enu = conn.Table<EventApp.Core.Model.ParticipantGamificationPoint>().Where(x =>  x.EventId == eventId).ToList();
                return (enu != null && enu.Count > 0) ? enu : null;
            }
        }

        public int SaveLeaderboardParticipants(List<Core.Model.LeaderboardParticipant> leaderboardParticipants)
        {
            lock(conn)
            {
                // Inserts every participant in the list and returns the insert count reported by
                // InsertAll.
                return conn.InsertAll(leaderboardParticipants);
            }
        }
    }
}
