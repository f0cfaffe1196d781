/*
 * Stores and reads event programs, their tags and custom categories, and news feed rows in SQLite
 * through the shared connection `conn`. Every public method except deleteProgramQuestionResponses
 * takes a lock on `conn` first, so calls that lock it run one at a time. Save, update and batch
 * methods write rows, and the delete methods remove rows by program, feed or question id. The list
 * queries return an event's programs either as full rows or as programItemId strings, mostly
 * ordered by dateTime and then by Track and Title. Tag filters arrive as one comma-separated
 * string, which SplitSqlList turns into values and Placeholders turns into a matching run of "?"
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EventApp.Models;
using EventApp.Core.Model;
using SQLite;

namespace EventApp
{
    public partial class SQLClient
    {

        /// <summary>
        /// Loads every NewsRSSFeeds row that matches both feedId and eventId and deletes them one
        /// at a time. It returns 0 whether it removed several rows or none.
        /// </summary>
        public int DeletNewsFeeds(int eventId, int feedId)
        {

            lock (conn)
            {
                List<NewsRSSFeeds> itemsToDelete = conn.Table<NewsRSSFeeds>().Where(t => t.feedId == feedId && t.eventId == eventId).ToList();
                if (itemsToDelete != null && itemsToDelete.Count > 0)
                {
                    foreach (var NewsRSSItm in itemsToDelete)
                    {
                        conn.Delete(NewsRSSItm);
                    }
                }
                return 0;

            }
        }

        #region Program

        /// <summary>
        /// Save Programs.
        /// </summary>
        public int SaveProgram(Programs program)
        {
            lock (conn)
            {
                // InsertOrReplace replaces a row that has the same primary key and otherwise
                // inserts a new one, so saving a program twice does not fail.
                return conn.InsertOrReplace(program);
            }
        }

        /// <summary>
        /// Save Program Custom categories.
        /// </summary>
        public int SaveProgramCustomCategories(ProgramCustomCategories customCategory)
        {
            lock (conn)
            {
                // This uses a plain Insert, unlike SaveProgram, so no existing row is replaced.
                return conn.Insert(customCategory);
            }
        }

        /// <summary>
        /// Save Program Tag.
        /// </summary>
        public int SaveProgramTag(ProgramTags programTag)
        {
            lock (conn)
            {
                return conn.Insert(programTag);
            }
        }
        public void DeleteProgramTag(int programId)
        {
            lock (conn)
            {
                // Removes every tag row of the program. Query runs the DELETE and its empty result
                // is discarded. The integer id is written directly into the SQL text.
                conn.Query<ProgramTags>("Delete from ProgramTags where programId=" + programId + "", new object[0]);
            }
        }

        /// <summary>
        /// Update programs details.
        /// </summary>
        public int UpdateProgram(Programs p, int eventId)
        {
            lock (conn)
            {
                // The stored row is looked up by programItemId, and only the first match is
                // changed. Because the fields are copied onto that row, its primary key and any
                // field not listed below, such as MyProgram, keep their stored values. eventId
                // comes from the argument, not from p. If nothing matches, the method returns 0
                // and inserts nothing.
                var lst = conn.Table<Programs>().Where(v => v.programItemId == p.programItemId).ToList();
                if (lst != null && lst.Count > 0)
                {
                    var lstProgram = lst[0];
                    lstProgram.eventId = eventId;
                    lstProgram.programItemId = p.programItemId;
                    lstProgram.Title = p.Title;
                    lstProgram.Description = p.Description;
                    lstProgram.StartDate = p.StartDate;
                    lstProgram.EndDate = p.EndDate;
                    lstProgram.Modified = p.Modified;
                    lstProgram.MainMediaUrl = p.MainMediaUrl;
                    lstProgram.HasLinks = p.HasLinks;
                    lstProgram.HasMedia = p.HasMedia;
                    lstProgram.Address = p.Address;
                    lstProgram.City = p.City;
                    lstProgram.Latitude = p.Latitude;
                    lstProgram.Longitude = p.Longitude;
                    lstProgram.Location = p.Location;
                    lstProgram.Track = p.Track;
                    lstProgram.FeaturedImageUrl = p.FeaturedImageUrl;
                    lstProgram.EQIDs = p.EQIDs;
                    lstProgram.PQIDs = p.PQIDs;
                    lstProgram.dateTime = p.dateTime;
                    return conn.Update(lstProgram);
                }
                return 0;
            }
        }

        /// <summary>
        /// Batch insert collection of program.
        /// </summary>
        public int InsertBatchPrograms(List<Programs> programs)
        {
            lock (conn)
            {
                // Inserts the whole list in one call and returns the row count that sqlite-net
                // reports.
                return conn.InsertAll(programs);
            }
        }

        public int UpdateBatchPrograms(List<Programs> programs)
        {
            lock (conn)
            {
                // UpdateAll matches each program to its stored row by primary key.
                return conn.UpdateAll(programs);
            }
        }

        /// <summary>
        /// Update Programs Custom category.
        /// </summary>
        public int UpdateProgramCustomCategory(ProgramCustomCategories p)
        {
            lock (conn)
            {
                // The match is on programId alone, so if a program has several category rows, only
                // the first one is rewritten with p's CustomCategoryId and Title.
                var lst = conn.Table<ProgramCustomCategories>().Where(v => v.programId == p.programId).ToList();
                if (lst != null && lst.Count > 0)
                {
                    var lstProgram = lst[0];
                    lstProgram.programId = p.programId;
                    lstProgram.CustomCategoryId = p.CustomCategoryId;
                    lstProgram.Title = p.Title;
                    return conn.Update(lstProgram);
                }
                return 0;
            }
        }

        /// <summary>
        /// To update the program tags.
        /// </summary>
        public int UpdateProgramTag(ProgramTags p)
        {
            lock (conn)
            {
                // The lookup already requires both tagId and programId to match, so the
                // assignments write the same values back. The result is the update count, or 0
                // when no row matches.
                var lst = conn.Table<ProgramTags>().Where(v => v.tagId == p.tagId && v.programId == p.programId).ToList();
                if (lst != null && lst.Count > 0)
                {
                    var lstProgram = lst[0];
                    lstProgram.programId = p.programId;
                    lstProgram.tagId = p.tagId;
                    return conn.Update(lstProgram);
                }
                return 0;
            }
        }

        public void deleteProgram(int programId)
        {
            lock (conn)
            {
                // Deletes by programItemId, not Id. Tag, category and question-response rows are
                // removed only through their own delete methods.
                conn.Query<Programs>("Delete from Programs where programItemId=" + programId + "", new object[0]);
            }
        }

        public void deleteProgramCustomCustomCategories(int programId)
        {
            lock (conn)
            {
                conn.Query<ProgramCustomCategories>("Delete from ProgramCustomCategories where programId=" + programId + "", new object[0]);
            }
        }

        #endregion

        #region ProgramList By New Code

        public List<Programs> GetProgramList(int eventId)
        {
            lock (conn)
            {
                // Sorts by dateTime first and then by Track and Title. COLLATE NOCASE makes the
                // text columns compare without regard to case.
                return conn.Query<Programs>("SELECT * FROM Programs where eventId=" + eventId + " order by dateTime,Track COLLATE NOCASE asc,Title COLLATE NOCASE asc;", new object[0]);
            }
        }

        public List<Programs> GetMyProgramList(int eventId)
        {
            lock (conn)
            {
                // Same ordering as GetProgramList, restricted to rows flagged MyProgram=1.
                return conn.Query<Programs>("SELECT * FROM Programs where eventId = " + eventId + " AND MyProgram=1 ORDER BY dateTime,Track COLLATE NOCASE asc,Title COLLATE NOCASE asc;", new object[0]);
                
            }
        }

        public List<Programs> GetMyProgramByTagsList(int eventId, string tags)
        {
           lock (conn)
            {
                // Each tag value is bound to its own "?" in the IN list, and eventId is appended
                // last because ApplicationInstanceId = ? comes after that list. For example, tags
                // "3, 5" gives values ["3","5"], SQL "in (?,?)" and args ["3","5",eventId].
                // DISTINCT lists a program only once even when several of its tags match.
                var tagValues = SplitSqlList(tags);
                var args = tagValues.Concat(new object[] { eventId }).ToArray();
                return conn.Query<Programs>("SELECT distinct Programs.* FROM ProgramTags join ApplicationInstanceTags on ApplicationInstanceTags.Id = ProgramTags.TagId join Programs on ProgramTags.ProgramId = Programs.Id where ApplicationInstanceTags.Id in (" + Placeholders(tagValues.Count) + ") and ApplicationInstanceId = ? ORDER BY  Programs.dateTime,Track COLLATE NOCASE asc,Title COLLATE NOCASE asc;", args);
                
            }
        }

        public List<Programs> GetMyProgramByTagsListWindows(int eventId, string tags)
        {
            lock (conn)
            {
                var tagValues = SplitSqlList(tags);
                var args = tagValues.Concat(new object[] { eventId }).ToArray();
                // Same as GetMyProgramByTagsList, except the tags are matched against TagName
                // instead of Id, and the sort skips Track.
                return conn.Query<Programs>("SELECT distinct Programs.* FROM ProgramTags join ApplicationInstanceTags on ApplicationInstanceTags.Id = ProgramTags.TagId join Programs on ProgramTags.ProgramId = Programs.Id where ApplicationInstanceTags.TagName in (" + Placeholders(tagValues.Count) + ") and ApplicationInstanceId = ? ORDER BY  Programs.dateTime,Title COLLATE NOCASE asc;", args);
            }
        }

        private static string Placeholders(int count)
        {
            // Produces one "?" per value, joined by commas, for example 3 gives "?,?,?" and 0
            // gives an empty string.
            return string.Join(",", Enumerable.Repeat("?", count));
        }

        /// <summary>
        /// Splits a comma-separated list whose items may be single-quoted, returning each item as a
        /// string. Outside quotes, whitespace is dropped. Inside quotes, it is kept, and a doubled
        /// quote stands for one quote. For example, "'a b', c ,,'it''s'" gives ["a b","c","it's"],
        /// and the empty entry between the two commas is skipped.
        /// </summary>
        private static List<object> SplitSqlList(string list)
        {
            var values = new List<object>();
            if (string.IsNullOrWhiteSpace(list))
            {
                return values;
            }
            var current = new StringBuilder();
            bool inQuote = false, quoted = false;
            for (int i = 0; i < list.Length; i++)
            {
                char c = list[i];
                if (inQuote)
                {
                    if (c == '\'')
                    {
                        // A quote followed by another quote is an escaped quote, so the second one
                        // is consumed by i++. A quote that is never closed keeps everything up to
                        // the end, commas included, in the current value.
                        if (i + 1 < list.Length && list[i + 1] == '\'') { current.Append('\''); i++; }
                        else { inQuote = false; }
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                else if (c == '\'')
                {
                    inQuote = true;
                    quoted = true;
                }
                else if (c == ',')
                {
                    // A quoted empty item '' still adds an empty string, while an unquoted empty
                    // entry adds nothing.
                    if (quoted || current.Length > 0) { values.Add(current.ToString()); }
                    current.Clear();
                    quoted = false;
                }
                else if (!char.IsWhiteSpace(c))
                {
                    current.Append(c);
                }
            }
            // Flushes the last item, because no comma follows it.
            if (quoted || current.Length > 0) { values.Add(current.ToString()); }
            return values;
        }

        public List<string> GetMyProgramPagerList(int eventId)
        {
            lock (conn)
            {
                // Filtering runs in SQLite. The sort runs in memory after ToList, using
                // OrdinalIgnoreCase to give the same order as GetMyProgramList. Each program is
                // returned as its programItemId text.
                return conn.Table<Programs>().Where(c => c.eventId == eventId && c.MyProgram == 1).ToList().OrderBy(c => c.dateTime).ThenBy(c => c.Track, StringComparer.OrdinalIgnoreCase).ThenBy(c => c.Title, StringComparer.OrdinalIgnoreCase).Select(program => program.programItemId.ToString()).ToList();
            }
        }

        public List<string> GetMyProgramByTagsListString(int eventId, string tags)
        {
            lock (conn)
            {
                var tagValues = SplitSqlList(tags);
                var args = tagValues.Concat(new object[] { eventId }).ToArray();
                // This is the GetMyProgramByTagsList query without ORDER BY, so the ids come back
                // in whatever order SQLite produces the rows.
                return conn.Query<Programs>("SELECT distinct Programs.* FROM ProgramTags join ApplicationInstanceTags on ApplicationInstanceTags.Id = ProgramTags.TagId join Programs on ProgramTags.ProgramId = Programs.Id where ApplicationInstanceTags.Id in (" + Placeholders(tagValues.Count) + ") and ApplicationInstanceId = ?", args).ToList().Select(program => program.programItemId.ToString()).ToList();

            }
        }

        public List<string> GetProgramListWithoutTrack(int eventId)
        {
            lock (conn)
            {
                // Track == "" matches only rows whose Track is the empty string.
                return conn.Table<Programs>().Where(c => c.eventId == eventId && c.Track == "").OrderBy(c => c.dateTime).OrderBy(c => c.Title).ToList().Select(program => program.programItemId.ToString()).ToList();
            }
        }

        public List<string> GetProgramListOnlyTrack(string track, int eventId, DateTime dt)
        {
            lock (conn)
            {
                // Track and eventId are filtered in the query. After loading, only rows whose
                // dateTime falls on the same calendar day as dt are kept.
                return conn.Table<Programs>().Where(p => p.Track == track && p.eventId == eventId).OrderBy(c => c.dateTime).OrderBy(c => c.Title).OrderBy(c => c.Track, StringComparer.OrdinalIgnoreCase).ToList().Where(c => c.dateTime.Date == dt.Date).ToList().Select(program => program.programItemId.ToString()).ToList();
            }
        }

        public void deleteProgramQuestionResponses(Programs program)
        {
            // This matches responses by program.Id, not programItemId. When the program lists no
            // question ids, all of its stored responses are deleted.
            if (string.IsNullOrEmpty(program.PQIDs))
            {
                //Case when Program api doesn't have question ids but the SQLite table may have.
                conn.Query<ProgramQuestionResponse>("Delete from ProgramQuestionResponse where ProgramId=" + program.Id + "", new object[0]);

            }
            else
            {
                // Stored ProgramQuestionId values are compared as exact strings against the
                // comma-split PQIDs. For example, PQIDs "4,7" with stored ids 4, 5 and 7 deletes
                // only the rows for 5.
                var PQIDsList = program.PQIDs.Split(",").ToList();
                //Fetch all question ids stored in the SQLite table for this program.
                var programQstnIds = conn.Table<ProgramQuestionResponse>().Where(x => x.ProgramId == program.Id).ToList().Select(x => x.ProgramQuestionId.ToString()).ToList();

                // If the program has no stored responses, there is nothing to delete.
                if (programQstnIds == null || programQstnIds.Count == 0)
                {
                    return;
                }
                //Stored question ids that are no longer in the program's PQIDs.
                var lstIdsToDelete = programQstnIds.Where(x => !PQIDsList.Contains(x)).ToList();

                if (lstIdsToDelete != null && lstIdsToDelete.Count > 0)
                {
                    foreach (string id in lstIdsToDelete)
                    {
                        conn.Query<ProgramQuestionResponse>("Delete from ProgramQuestionResponse where ProgramQuestionId = " + id + " And ProgramId=" + program.Id + "", new object[0]);

                    }
                }

            }

        }

        public List<Programs> GetProgramsWithoutTrack(int eventId)
        {
            lock (conn)
            {
                // Same filter as GetProgramListWithoutTrack, but it returns the full Programs rows
                // instead of their ids.
                return conn.Table<Programs>().Where(c => c.eventId == eventId && c.Track == "").OrderBy(c => c.dateTime).OrderBy(c => c.Title).ToList();
            }
        }


        #endregion

    }

}
