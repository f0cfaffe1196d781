/*
 * Reads and writes program rows, their custom categories, tags and media, and virtual meeting
 * details through the shared SQLite connection held by this partial class. Every method locks conn
 * for the whole query, so callers on different threads use the connection one at a time. Lookups
 * filter by program, tag, category and event ids and return a list, a single row, or null when
 * nothing matches. The track methods filter in the database, then sort or filter again in memory
 * after the rows are fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using EventApp.Models;
using SQLiteNetExtensions.Extensions;

namespace EventApp
{
    public partial class SQLClient
    {
        public List<Programs> GetProgramsOnlyTrack(string track, int eventId)
        {
            lock (conn)
            {
                // Every row kept here has the same Track value, since the equality test in SQL is
                // exact.
                var results = conn.Table<Programs>().Where(p => p.Track == track && p.eventId == eventId).OrderBy(c => c.dateTime).OrderBy(c => c.Title);
                // This comparer overload sorts in memory, not in SQL. The keys are all equal and
                // LINQ's OrderBy is stable, so the database order comes back unchanged.
                return results.OrderBy(c => c.Track, StringComparer.OrdinalIgnoreCase).ToList();
            }

        }

       
        public Programs GetItemFromProgramList(int programId)
        {
            lock (conn)
            {
                // Ids are matched on programItemId, so a program can have more than one row here;
                // only the first after sorting is returned.
                var results = conn.Table<Programs>().Where(c => c.programItemId == programId).OrderBy(c => c.StartDate);

                var resultStr = results.OrderBy(c => c.Track, StringComparer.OrdinalIgnoreCase).ToList();

                if (resultStr.Count > 0)
                    return resultStr[0];
                else
                    return null;
            }
        }

        public List<ProgramCustomCategories> GetProgramCustomCategories()
        {
            lock (conn)
            {
                // Returns every category link for all events and programs, unfiltered.
                return conn.Table<ProgramCustomCategories>().ToList();
            }
        }

        public List<ProgramCustomCategories> GetProgramCustomCategories(int programId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<ProgramCustomCategories>().Where(c => c.programId == programId && c.eventId == eventId).ToList();
            }
        }

        public ProgramCustomCategories GetProgramCustomCategory(int programId, int customCategoryId, int eventId)
        {
            lock (conn)
            {
                // Returns null when the program has no link to that category in the event.
                return conn.Table<ProgramCustomCategories>().Where(c => c.programId == programId && c.eventId == eventId && c.CustomCategoryId == customCategoryId).FirstOrDefault();
            }
        }

        public ProgramTags GetApplicationInstanceTags(int programId, int tagId)
        {
            lock (conn)
            {
                // Returns null when the tag is not attached to the program.
                return conn.Table<ProgramTags>().Where(c => c.tagId == tagId && c.programId == programId).FirstOrDefault();
            }
        }

        public ProgramTags GetProgramTag(int programId, int tagId)
        {
            lock (conn)
            {
                return conn.Table<ProgramTags>().Where(c => c.tagId == tagId && c.programId == programId).FirstOrDefault();
            }
        }

        public List<ProgramCustomCategories> GetProgramCustomCategoryItem(int customCategoryId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<ProgramCustomCategories>().Where(c => c.CustomCategoryId == customCategoryId && c.eventId == eventId).ToList();
            }
        }

        #region ProgramMedia
        public int SaveProgramMedia(ProgramMedia programMedia)
        {
            lock (conn)
            {
                // The return value is the number of rows inserted, not the new key.
                return conn.Insert(programMedia);
            }
        }

        public int UpdateProgramMedia(ProgramMedia p)
        {
            lock (conn)
            {
                // Loads the stored row by ProgramMediaId and copies fields onto it. evenId is not
                // copied, so the stored event id is kept.
                var results = conn.Table<ProgramMedia>().Where(v => v.ProgramMediaId == p.ProgramMediaId).ToList();
                if (results != null && results.Count > 0)
                {
                    var pItem = results[0];
                    pItem.ProgramId = p.ProgramId;
                    pItem.IsImage = p.IsImage;
                    pItem.IsVideo = p.IsVideo;
                    pItem.ProgramMediaId = p.ProgramMediaId;
                    pItem.Url = p.Url;
                    pItem.ThumbUrl = p.ThumbUrl;
                    pItem.Title = p.Title;
                    pItem.Type = p.Type;
                    // Returns the number of rows updated. The else branch returns 0 when no row
                    // has that id.
                    return conn.Update(pItem);
                }
                else
                    return 0;
            }
        }

        public List<ProgramMedia> GetProgramMedia(int programId, int eventId)
        {
            lock (conn)
            {
                // The filter uses the evenId column for the event.
                return conn.Table<ProgramMedia>().Where(c => c.ProgramId == programId && c.evenId == eventId).ToList();
            }
        }

        public ProgramMedia GetProgramMedia(int programId, int programMediaId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<ProgramMedia>().Where(c => c.ProgramId == programId && c.ProgramMediaId == programMediaId && c.evenId == eventId).FirstOrDefault();
            }
        }

        public void deleteProgramMedia(int programId)
        {
            lock (conn)
            {
                // Query runs the DELETE statement. It has no event filter, so media for this
                // program id is removed in every event.
                conn.Query<ProgramMedia>("Delete from ProgramMedia where ProgramId=?", programId);
            }
        }
        #endregion

        public int GetProgramListByTrack(string track, int eventId)
        {
            lock (conn)
            {
                // Fetches every program in the track for the event just to count it. The sorting
                // that follows does not change the count.
                var results = conn.Table<Programs>().Where(p => p.Track == track && p.eventId == eventId).OrderBy(c => c.dateTime).ToList();
                var AllReleventedOnes = results.OrderBy(c => c.Track).ThenBy(c => c.Title, StringComparer.OrdinalIgnoreCase).ToList();
                // Returns the same value as Count, which is already 0 for an empty list.
                return AllReleventedOnes.Count > 0 ? AllReleventedOnes.Count : 0;
            }
        }

        public int GetProgramListByTrack(string track, int eventId, DateTime date)
        {
            lock (conn)
            {
                var results = conn.Table<Programs>().Where(p => p.Track == track && p.eventId == eventId).OrderBy(c => c.dateTime).ToList();
                // Compares only the date parts of StartDate and date, without converting time
                // zones. For example, a 23:30 start is counted on that same day.
                var AllReleventedOnes = results.OrderBy(c => c.Track).ThenBy(c => c.Title, StringComparer.OrdinalIgnoreCase).ToList().Where(c => c.StartDate.Date == date.Date).ToList();
                return AllReleventedOnes.Count;
            }
        }
        #region Virtua
        public void SaveMeetingDetials(VirtualMeetingDetails meetingDetails)
        {
            lock (conn)
            {
                try
                {
                    // Passing true makes SQLiteNetExtensions insert or replace the related child
                    // objects as well. Any exception is discarded, so the caller gets no sign that
                    // the save failed.
                    conn.InsertOrReplaceWithChildren(meetingDetails,true);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
