/*
 * Stores and reads, through the shared SQLite connection conn, the local rows behind program
 * evaluations, application instance tags, and custom categories with their media and linked
 * programs. Most methods lock on conn before touching it, so calls from different threads run one
 * at a time against the same connection. Updates mostly follow one pattern: look up an existing
 * row by a natural key, copy the incoming values onto it, and write it back. They return the
 * number of rows changed, or 0 when nothing matched, and never insert. Deletes run raw SQL through
 * Query, and the row list it returns is discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using EventApp;
using EventApp.Models;

namespace EventApp
{
    public partial class SQLClient
    {
        /// <summary>
        /// Removes the answers for one question of one program item. It first loads the matching
        /// rows and issues the DELETE only when at least one exists, so an unknown pair does
        /// nothing.
        /// </summary>
        public void DeleteEvaluationAnswer(int EQID, int ProgramItemID)
        {
            lock (conn)
            {
                var evaludationAnswer = conn.Table<EvaluationQuestionAnswer>().Where(c => c.ProgramItemID == ProgramItemID
                && c.EQID == EQID).ToList();

                if (evaludationAnswer != null && evaludationAnswer.Count > 0)
                {
                    conn.Query<EvaluationQuestionAnswer>
                        ("Delete from EvaluationQuestionAnswer where EQID = ? And ProgramItemID = ?", EQID, ProgramItemID);
                }
            }
        }

        /// <summary>
        /// Uses the same check-then-delete as above, but clears the answers to every question of
        /// the program item.
        /// </summary>
        public void DeleteAllEvaluationAnswer(int ProgramItemID)
        {
            lock (conn)
            {
                var evaludationAnswer = conn.Table<EvaluationQuestionAnswer>().Where(c => c.ProgramItemID == ProgramItemID).ToList();
                if (evaludationAnswer != null && evaludationAnswer.Count > 0)
                {
                    conn.Query<EvaluationQuestionAnswer>("Delete from EvaluationQuestionAnswer where ProgramItemID = ?",
                        ProgramItemID);
                }
            }
        }

        /// <summary>
        /// Loads all answers for the program item and question and returns the first, or null when
        /// there are none. There is no ORDER BY, so if duplicates exist, which one is returned
        /// depends on the row order SQLite yields.
        /// </summary>
        public EvaluationQuestionAnswer GetAllEvaluationAnswer(int ProgramItemId, int EQID)
        {
            lock (conn)
            {
                var evaludationAnswer = conn.Table<EvaluationQuestionAnswer>().Where
                                        (c => c.ProgramItemID == ProgramItemId
                                        && c.EQID == EQID).ToList();
                return evaludationAnswer.Count > 0 ? evaludationAnswer[0] : null;
            }
        }
        /// <summary>
        /// Returns every stored answer of the program item in no set order. An unknown id gives an
        /// empty list.
        /// </summary>
        public List<EvaluationQuestionAnswer> GetListAllEvaluationAnswers(int programItemId)
        {
            return conn.Table<EvaluationQuestionAnswer>().Where(x => x.ProgramItemID == programItemId).ToList();
        }

        /// <summary>
        /// Finds the Programs row that matches both the event id and the program item id, sets
        /// IsEvaluated on the first match and writes it back. Returns the update count, or 0 when
        /// no row matches.
        /// </summary>
        public int UpdateProgramEvaluatedQuestionStatus(int ProgramItemid, int EventId)
        {
            lock (conn)
            {
                var ePrograms = conn.Table<Programs>().Where(c => c.eventId == EventId && 
                c.programItemId == ProgramItemid).ToList();

                if (ePrograms !=null && ePrograms.Count>0)
                {
                    Programs obj = ePrograms[0];
                    obj.IsEvaluated = true;
                    return conn.Update(obj);
                }
                return 0;
            }
        }

        /// <summary>
        /// Writes the question back, matched by its primary key. The result is the number of rows
        /// updated.
        /// </summary>
        public int UpdateEvaluationQuestion(EvaluationQuestion EQ)
        {
            lock (conn)
            {
                return conn.Update(EQ);
            }
        }

        /// <summary>
        /// Saves the tag over the row with the same primary key and returns how many rows were
        /// updated.
        /// </summary>
        public int UpdateApplicationInstanceTag(ApplicationInstanceTags tag)
        {
            lock (conn)
            {
                return conn.Update(tag);
            }
        }

        /// <summary>
        /// Empties the whole ApplicationInstanceTags table and returns how many rows were removed.
        /// </summary>
        public int DeleteApplicationInstanceTag()
        {
            lock (conn)
            {
                return conn.DeleteAll<ApplicationInstanceTags>();
            }
        }

        /// <summary>
        /// The id is bound as a parameter rather than spliced into the SQL text.
        /// </summary>
        public void DeleteEvaluationQuestionByID(string EQID)
        {
            lock (conn)
            {
                conn.Query<ProgramTrack>("Delete from EvaluationQuestion where EQID=?", EQID);
            }
        }

        public void DeleteApplicationInstanceTagsnByID(string Id)
        {
            lock (conn)
            {
                conn.Query<ProgramTrack>("Delete from ApplicationInstanceTags where Id=?", Id);
            }
        }

        /// <summary>
        /// Takes a comma-separated id list and builds one "?" per id, so each value stays a bound
        /// parameter. For "4, 9" the trimmed ids are "4" and "9", the placeholders are "?,?", and
        /// the matching questions come back sorted by SortOrder. A null list is treated as an empty
        /// string, so Split cannot throw.
        /// </summary>
        public List<EvaluationQuestion> GetEvaluationQuestionByIDs(string EQIDs)
        {
            lock (conn)
            {
                var ids = (EQIDs ?? string.Empty).Split(',').Select(x => x.Trim()).ToArray();
                string placeholders = string.Join(",", ids.Select(x => "?"));
                return conn.Query<EvaluationQuestion>("SELECT * FROM EvaluationQuestion where EQID in ( " + placeholders + ") ORDER BY SortOrder", ids.Cast<object>().ToArray());
            }
        }

        /// <summary>
        /// Expands the ids the same way as above, then appends eventId last so it binds to the
        /// final placeholder, the ApplicationInstanceId test. For "2,5" and event 11 the arguments
        /// are "2", "5", 11.
        /// </summary>
        public List<ApplicationInstanceTags> GetApplicationInstanceTagsByIDs(string id, int eventId)
        {
            lock (conn)
            {
                var ids = (id ?? string.Empty).Split(',').Select(x => x.Trim()).ToArray();
                string placeholders = string.Join(",", ids.Select(x => "?"));
                var args = ids.Cast<object>().ToList();
                args.Add(eventId);
                return conn.Query<ApplicationInstanceTags>("SELECT * FROM ApplicationInstanceTags where Id in ( " + placeholders + ") and ApplicationInstanceId = ?", args.ToArray());
            }
        }

        /// <summary>
        /// Inserts one new category row and returns the number of rows inserted.
        /// </summary>
        public int SaveCustomCategory(CustomCategories customCategory)
        {
            lock (conn)
            {
                return conn.Insert(customCategory);
            }
        }

        /// <summary>
        /// Inserts the whole list inside one transaction, as the true flag requests, so an
        /// exception part way through rolls back the batch. Returns the number of rows inserted.
        /// </summary>
        public int InsertBatchCustomCategories(List<CustomCategories> customCategories)
        {
            lock (conn)
            {
                return conn.InsertAll(customCategories, typeof(CustomCategories), true);
            }
        }

        /// <summary>
        /// Batches the updates in one transaction the same way, with each row matched by its
        /// primary key.
        /// </summary>
        public int UpdateBatchCustomCategories(List<CustomCategories> customCategories)
        {
            lock (conn)
            {
                return conn.UpdateAll(customCategories, true);
            }
        }

        public int SaveCustomCategoryMedias(CustomCategoryMedias customCategoryMedia)
        {
            lock (conn)
            {
                return conn.Insert(customCategoryMedia);
            }
        }

        /// <summary>
        /// Looks up the first media row with the same CustomCategoryId and eventId, copies every
        /// field of c onto it, and saves it. If several rows share that pair, only the first is
        /// changed. If none does, it returns 0 without inserting.
        /// </summary>
        public int UpdateCustomCategoryMedias(CustomCategoryMedias c)
        {
            lock (conn)
            {
                var customcategoryMedias = conn.Table<CustomCategoryMedias>().Where(v => v.CustomCategoryId == c.CustomCategoryId && v.eventId == c.eventId).ToList();
                if (customcategoryMedias != null && customcategoryMedias.Count > 0)
                {
                    CustomCategoryMedias obj = customcategoryMedias[0];
                    obj.eventId = c.eventId;
                    obj.IsImage = c.IsImage;
                    obj.IsVideo = c.IsVideo;
                    obj.customCategoryMediaId = c.customCategoryMediaId;
                    obj.CustomCategoryId = c.CustomCategoryId;
                    obj.customCategoryItemId = c.customCategoryItemId;
                    obj.Url = c.Url;
                    obj.ThumbUrl = c.ThumbUrl;
                    obj.Title = c.Title;
                    obj.Type = c.Type;
                    // Update matches the row by obj's primary key, so the values copied above
                    // decide what ends up stored.
                    return conn.Update(obj);
                }
                return 0;
            }
        }

        public int SaveLinkedPrograms(LinkedPrograms linkedProgram)
        {
            lock (conn)
            {
                return conn.Insert(linkedProgram);
            }
        }

        /// <summary>
        /// Uses the same find-copy-save pattern, keyed by ProgramId and eventId. Only the id fields
        /// and Title are copied.
        /// </summary>
        public int UpdateLinkedPrograms(LinkedPrograms lp)
        {
            lock (conn)
            {
                var linkedPrograms = conn.Table<LinkedPrograms>().Where(v => v.ProgramId == lp.ProgramId && v.eventId == lp.eventId).ToList();
                if (linkedPrograms != null && linkedPrograms.Count > 0)
                {
                    LinkedPrograms obj = linkedPrograms[0];
                    obj.ProgramId = lp.ProgramId;
                    obj.eventId = lp.eventId;
                    obj.customCategoryItemId = lp.customCategoryItemId;
                    obj.Title = lp.Title;  
                    return conn.Update(obj);
                }
                return 0;
            }
        }

        /// <summary>
        /// Deletes by customCategoryItemId, the same column the media and linked-program deletes
        /// below use. Clearing an item from all three tables therefore takes all three calls.
        /// </summary>
        public void deleteCustomCategory(int id)
        {
            lock (conn)
            {
                conn.Query<CustomCategories>("Delete from CustomCategories where customCategoryItemId =?", id);
            }
        }

        public void deleteCustomCategoryMedias(int customCategoryItemId)
        {
            lock (conn)
            {
                conn.Query<CustomCategoryMedias>("Delete from CustomCategoryMedias where customCategoryItemId=?", customCategoryItemId);
            }
        }

        public void deleteCustomCategoryPrograms(int customCategoryItemId)
        {
            lock (conn)
            {
                conn.Query<LinkedPrograms>("Delete from LinkedPrograms where customCategoryItemId=?", customCategoryItemId);
            }
        }

        /// <summary>
        /// Finds the category by customCategoryItemId alone and overwrites its fields from c. The
        /// stored eventId is the eventId argument, not c.eventId. Returns 0 when no row has that
        /// id.
        /// </summary>
        public int UpdatecustomCategory(CustomCategories c, int eventId)
        {
            lock (conn)
            {
                var customCategories = conn.Table<CustomCategories>().Where(v => v.customCategoryItemId == c.customCategoryItemId).ToList();
                if (customCategories != null && customCategories.Count > 0)
                {
                    CustomCategories obj = customCategories[0];
                    obj.eventId = eventId;
                    obj.HasLinks = c.HasLinks;
                    obj.HasMedia = c.HasMedia;
                    obj.customCategoryItemId = c.customCategoryItemId;
                    obj.Name = c.Name;
                    obj.Description = c.Description;
                    obj.Created = c.Created;
                    obj.Modified = c.Modified;
                    obj.IconUrl = c.IconUrl;
                    obj.FeaturedImageUrl = c.FeaturedImageUrl;
                    obj.FeaturedOrginalImageUrl = c.FeaturedOrginalImageUrl;
                    obj.Address = c.Address;
                    obj.City = c.City;
                    obj.Latitude = c.Latitude;
                    obj.Longitude = c.Longitude;
                    obj.SortOrder = c.SortOrder;
                    obj.ContentType = c.ContentType;
                    obj.ContentUrl = c.ContentUrl;
                    obj.folderId = c.folderId;
                    obj.folderName = c.folderName;
                    obj.folderIconUrl = c.folderIconUrl;
                    obj.folderIconUrlOriginal = c.folderIconUrlOriginal;
                    obj.ApplicationId = c.ApplicationId;
                    return conn.Update(obj);
                }
                return 0;
            }
        }

        /// <summary>
        /// Ranks rows whose folderName is null or non-empty ahead of those whose folderName is an
        /// empty string. It then sorts by folder name, SortOrder and Name, each compared
        /// case-insensitively. For a null folderName the "!= ''" test yields null, but "is null"
        /// already ranks that row 0.
        /// </summary>
        public List<CustomCategories> GetCustomCategoryList(int eventId)
        {
            lock (conn)
            {
                return conn.Query<CustomCategories>("SELECT * FROM CustomCategories where eventId = ?" + 
                    " ORDER BY case when [folderName] is null or [folderName] !='' then 0 else 1 end, [folderName] COLLATE NOCASE ,SortOrder COLLATE NOCASE,Name COLLATE NOCASE asc;", eventId);
            }
        }

        /// <summary>
        /// Returns only the event's categories whose ContentType is exactly "ExternalUrl".
        /// </summary>
        public List<CustomCategories> GetInformationListWithExternalUrl(int eventId)
        {
            lock (conn)
            {
                return conn.Table<CustomCategories>().Where(c => c.eventId == eventId && c.ContentType == "ExternalUrl")
                    .OrderBy(c => c.SortOrder).OrderBy(c => c.Name).ToList();
            }
        }
        /// <summary>
        /// Lists one folder's items for one event, ordered by SortOrder and then case-insensitively
        /// by Name.
        /// </summary>
        public List<CustomCategories> GetFolderItemFromCustomCategories(int folderId,int EventId)
        {
            lock (conn)
            {
                return conn.Query<CustomCategories>("SELECT * FROM CustomCategories where folderId = ? And eventId = ? ORDER BY SortOrder, Name COLLATE NOCASE asc;", folderId, EventId);
            }
        }

        /// <summary>
        /// Matches media on customCategoryItemId here, while UpdateCustomCategoryMedias finds rows
        /// by CustomCategoryId.
        /// </summary>
        public List<CustomCategoryMedias> GetCustomCategoryMedia(int customCategorItemId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<CustomCategoryMedias>().Where(c => c.customCategoryItemId == customCategorItemId && c.eventId == eventId).ToList();
            }
        }

        /// <summary>
        /// Returns the first category with the item id, or null when none exists.
        /// </summary>
        public CustomCategories GetItemFromCustomCategories(int customCategoryItemId)
        {
            lock (conn)
            {
                var customCategory = conn.Table<CustomCategories>().Where(c => c.customCategoryItemId == customCategoryItemId).OrderBy(c => c.SortOrder).OrderBy(c => c.Name).ToList();
                return customCategory.Count > 0 ? customCategory[0] : null;

            }
        }
    }
}
