/*
 * Persists and queries program tracks, program rows, virtual meeting details, program questions
 * with their responses, and evaluation answers through the shared SQLite connection `conn`. Nearly
 * every method wraps its work in `lock (conn)`, so calls from different threads run one at a time
 * on that connection. Several saves are upserts: they look up an existing row by a natural key and
 * update it, otherwise insert. Some reads load a whole table and filter in memory, and some
 * methods turn exceptions into null, 0 or a partially filled result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.Models;
using SQLite;
using SQLiteNetExtensions.Extensions;
using static SQLite.SQLite3;
using Logger = EventApp.Core.HelperClasses.Logger;

namespace EventApp
{
    public partial class SQLClient
    {
        public VirtualMeetingDetails GetMeetingDetails(int programId)
        {
            lock (conn)
            {
                try
                {
                    // Loads matching rows with their children recursively and keeps the first
                    // match, or null when none match.
                    return conn.GetAllWithChildren<VirtualMeetingDetails>(c => c.ProgramId == programId, true).FirstOrDefault();
                }
                catch (Exception)
                {
                    // Any query failure is reported to the caller as null, the same as "not
                    // found".
                    return null;
                }
            }
        }
      

        public void DeleteMeetingDetails(int programId)
        {
            lock (conn)
            {
                try
                {
                    // `Delete<T>` takes a primary key, so `programId` is used as the
                    // `VirtualMeetingDetails` key here. Errors are swallowed and the method simply
                    // returns.
                    conn.Delete<VirtualMeetingDetails>(programId);
                }
                catch (Exception ex)
                {
                    return;
                }
            }
        }

        public int GetMyProgramTrackStatus(string track, int eventId)
        {

            lock (conn)
            {
                // Counts programs in this track and event whose `MyProgram` flag is 1. The method
                // returns that count, or 0 when there are none.
                List<Models.Programs> list = conn.Table<Models.Programs>().Where(p => p.Track == track && p.MyProgram == 1 && p.eventId == eventId).ToList();
                if (list.Count > 0)
                {
                    return list.Count;
                }
            }
            return 0;
        }

        public List<Programs> GetProgramTrackListByDate(string track, int eventId, DateTime date)
        {

            lock (conn)
            {
                // The key-only `OrderBy` calls run on the sqlite-net query. The `OrderBy` with a
                // comparer is stable LINQ to objects, so the final order is by Track ignoring
                // case, with ties keeping the earlier order. The filter compares only
                // `DateTime.Day`, the day of the month, so a program on the 5th of any month
                // matches a `date` on the 5th.
                return conn.Table<Models.Programs>().Where(c => c.Track == track && c.eventId == eventId)
                    .OrderBy(c => c.dateTime)
                    .OrderBy(c => c.Title)
                    .OrderBy(c => c.Track, StringComparer.OrdinalIgnoreCase)
                    .ToList().Where(p => p.dateTime.Day == date.Day).ToList();
            }
        }
        public List<Programs> GetProgramTrackList(string track, int eventId, DateTime dt)
        {

            lock (conn)
            {
                // `ToList` runs the query ordered by dateTime, then each later stable in-memory
                // sort keeps the previous order for ties. For example, two programs in track "a"
                // titled "B" at 10:00 and "a" at 09:00 end up "a" then "B", and programs with
                // equal titles stay in time order. The day filter uses the day of the month only,
                // as in the method above.
                return conn.Table<Models.Programs>().Where(c => c.Track == track && c.eventId == eventId)
                    .OrderBy(c => c.dateTime)
                    .ToList()
                    .OrderBy(c => c.Title, StringComparer.OrdinalIgnoreCase)
                    .ToList()
                    .OrderBy(c => c.Track, StringComparer.OrdinalIgnoreCase).Where(p => p.dateTime.Day == dt.Day).ToList();
            }
        }

        public List<ProgramTrack> GetProgramTrackItemById(int trackId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<ProgramTrack>().Where(c => (c.trackId == trackId && c.eventId == eventId)).ToList();
            }
        }

        public int SaveProgramTrack(ProgramTrack programTrack)
        {
            lock (conn)
            {
                return conn.Insert(programTrack);
            }
        }

      
       

        public int UpdateProgramTrack(ProgramTrack p)
        {
            lock (conn)
            {
                // Matches on `trackId` alone, without `eventId`, and updates only the first row
                // found.
                var track = conn.Table<ProgramTrack>().Where(v => v.trackId == p.trackId).ToList();
                if (track != null && track.Count > 0)
                {
                    // found it in the db
                    var existTrack = track[0];
                    existTrack.trackId = p.trackId;
                    existTrack.Name = p.Name;
                    existTrack.IconUrl = p.IconUrl;
                    // Returns the row count from `Update`, or 0 below when no row has this
                    // `trackId`.
                    return conn.Update(existTrack);
                }
                return 0;

            }
        }

        public void deleteProgramByTrackID(string trackID)
        {
            lock (conn)
            {
                // A parameterized DELETE is sent through `Query`, and the returned list is
                // ignored.
                conn.Query<ProgramTrack>("Delete from ProgramTrack where trackID=?", trackID);
            }
        }
        public Dictionary<string, ProgramTrack> GetAllProgramTrackList(int eventID)
        {
            lock (conn)
            {
                var list = new Dictionary<string, ProgramTrack>();
                // Reads every `ProgramTrack` row and filters by event in memory.
                var result = conn.Table<ProgramTrack>().ToList();
                if (result != null && result.Count > 0)
                {
                    try
                    {
                        foreach (var pt in result)
                        {
                            if (pt.eventId == eventID)
                            {
                                // Fills the item count for each track before it is stored.
                                pt.NoOfItems = GetProgramListByTrack(pt.Name, eventID);
                                // The dictionary is keyed by track `Name`. A second track with the
                                // same name makes `Add` throw, and the catch below stops the loop,
                                // so the caller gets only the tracks added before that point.
                                list.Add(pt.Name, pt);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.PrintErrorMessage("error message" + ex.Message);
                    }

                }
                return list;
            }
        }


        public Dictionary<string, ProgramTrack> GetAllProgramTrackList(int eventID, DateTime dt)
        {
            lock (conn)
            {
                var list = new Dictionary<string, ProgramTrack>();
                var result = conn.Table<ProgramTrack>().ToList();

                if (result != null && result.Count > 0)
                {
                    try
                    {
                        foreach (var pt in result)
                        {
                            if (pt.eventId == eventID)
                            {
                                // Same as the overload above, but the item count is taken with the
                                // date `dt`.
                                pt.NoOfItems = GetProgramListByTrack(pt.Name, eventID, dt);
                                list.Add(pt.Name, pt);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.PrintErrorMessage("error message" + ex.Message);
                    }

                }
                return list;
            }
        }

        public List<ProgramTrack> GetProgramTracksForEvent(int eventId)
        {
            // Filters `ProgramTrack` rows by event in the query itself.
            return conn.Table<ProgramTrack>().Where(x => x.eventId == eventId).ToList();
        }

        internal int SaveProgramQuestions(List<ProgramQuestion> programQuestions, int eventId)
        {
            lock (conn)
            {
                try
                {
                    // The `Select` sets `EventId` on the same objects the caller passed in, so
                    // those objects are changed as well.
                    programQuestions = programQuestions.Select(x => { x.EventId = eventId; return x; }).ToList();
                    // `lock` is reentrant for the same thread, so this nested call, which also
                    // locks `conn`, does not block.
                    var existingQuesList = GetProgramQuestions(eventId);
                    if (existingQuesList != null && existingQuesList.Count > 0)
                    {
                        // Existing questions for the event are deleted recursively with their
                        // children before the new set is inserted, so each save replaces the
                        // event's whole question set.
                        conn.DeleteAll(existingQuesList, true);
                    }

                    conn.InsertAllWithChildren(programQuestions, true);
                    // Returns 1 on success and 0 if any step throws.
                    return 1;
                }
                catch (Exception e)
                {
                    return 0;
                }
            }
        }

        internal List<ProgramQuestion> GetProgramQuestions(int eventId)
        {
            lock (conn)
            {
                // Loads all questions with their children, then filters by event in memory.
                return conn.GetAllWithChildren<ProgramQuestion>().Where(x => x.EventId == eventId).ToList();
            }
        }

        internal ProgramQuestion GetProgramQuestion(int eventId, int progQuestionId)
        {
            lock (conn)
            {
                var questions = conn.GetAllWithChildren<ProgramQuestion>().Where(x => x.EventId == eventId && x.Id == progQuestionId).ToList();
                if (questions != null && questions.Count > 0)
                {
                    var question = questions[0];
                    if (question.Type == ProgramQuestionType.ChoiceAction)
                    {
                        // `ToList` copies the sorted options before `Clear`. Without that copy,
                        // the lazy sort would read the list after it was emptied and nothing would
                        // be re-added.
                        var options = question.ProgramQuestionOptions.OrderBy(x => x.SortOrder).ToList();
                        question.ProgramQuestionOptions.Clear();
                        question.ProgramQuestionOptions.AddRange(options);
                    }
                    return question;
                }
                
                return null;
                
            }
        }

        internal int SaveProgramQuestionResponse(ProgramQuestionResponse response)
        {
            lock (conn)
            {
                // Upserts on the pair (`ProgramId`, `ProgramQuestionId`).
                var existingResponse = GetProgramQuestionResponse(response.ProgramId, response.ProgramQuestionId);
                if (existingResponse != null)
                {
                    // An empty `Text` means a choice answer, so only `OptionId` is updated.
                    // Otherwise only `Text` is updated and the stored option stays as it was.
                    if (string.IsNullOrEmpty(response.Text)) {
                        existingResponse.OptionId = response.OptionId;
                    }
                    else
                    {
                        existingResponse.Text = response.Text;
                    }
                    
                    // Returns the row count from `Update` or `Insert`.
                    return conn.Update(existingResponse);
                }
                return conn.Insert(response);
            }
        }

        internal ProgramQuestionResponse GetProgramQuestionResponse(int programId, int programQuestionId)
        {
            lock(conn)
            {
                var result = conn.Table<ProgramQuestionResponse>().Where(x => x.ProgramId == programId && x.ProgramQuestionId == programQuestionId).ToList();
                if(result != null && result.Count > 0)
                    return result[0];
                return null;
            }
        }

        internal List<ProgramQuestionResponse> GetAllProgramQuestionResponses(int programId)
        {
            lock (conn)
            {
                var result = conn.Table<ProgramQuestionResponse>().Where(x => x.ProgramId == programId).ToList();
                if (result != null && result.Count > 0)
                    return result;
                // Returns null instead of an empty list when the program has no responses.
                return null;
            }
        }

        public int SaveEvaluationQuestion(EvaluationQuestion EQ)
        {
            lock (conn)
            {

                // `InsertOrReplace` overwrites any row that has the same primary key.
                return conn.InsertOrReplace(EQ);
            }
        }

        public int SaveApplicationInstanceTag(ApplicationInstanceTags tag)
        {
            lock (conn)
            {

                return conn.InsertOrReplace(tag);
            }
        }

        public int SaveEvaluationAnswer(EvaluationQuestionAnswer EvaluationAnswer)
        {
            lock (conn)
            {
                int result = 0;
                // Loads the whole table only to see whether it holds any answers. When it is
                // empty, the new answer is inserted directly.
                var existEvaluationAnswer = conn.Table<EvaluationQuestionAnswer>().ToList();
                if (existEvaluationAnswer != null && existEvaluationAnswer.Count > 0)
                {
                    // Looks for an existing answer with the same program item and question
                    // (`ProgramItemID`, `EQID`).
                    var answer = conn.Table<EvaluationQuestionAnswer>().Where(c => c.ProgramItemID == EvaluationAnswer.ProgramItemID && c.EQID == EvaluationAnswer.EQID).ToList();
                    if (answer != null && answer.Count > 0)
                    {
                        var evaluationAnswer = answer[0];
                        evaluationAnswer.EQID = EvaluationAnswer.EQID;
                        evaluationAnswer.ProgramItemID = EvaluationAnswer.ProgramItemID;
                        // Only `Answer` and `Modified` can differ from the stored row, because the
                        // two key fields are already equal.
                        evaluationAnswer.Answer = EvaluationAnswer.Answer;
                        evaluationAnswer.Modified = EvaluationAnswer.Modified;
                        result = conn.Update(evaluationAnswer);
                    }
                    else
                    {
                        result = conn.Insert(EvaluationAnswer);
                    }
                }
                else
                {
                    result = conn.Insert(EvaluationAnswer);

                }
                return result;
            }
        }
    }
}
