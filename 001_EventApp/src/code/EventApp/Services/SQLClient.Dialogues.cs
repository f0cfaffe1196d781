/*
 * Reads and writes the local SQLite tables behind an event's information categories, dialogue
 * items (notifications and questionnaires), per-event timestamps and program stars. Every method
 * takes a lock on the shared conn connection before it touches the database, so calls from
 * different threads run one at a time. Deletes and most ordered reads are built as raw SQL text
 * from integer ids, while other reads use sqlite-net's Table<T>() queries. Update methods load the
 * first matching row, change fields on that object and write it back, returning the affected-row
 * count from Update.
 */
using EventApp;
using EventApp.Core;
using EventApp.Core.HelperClasses;
using EventApp.Models;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System;


namespace EventApp
{
    public partial class SQLClient
    {

        /// <summary>
        /// Returns every link row that matches both the category item and the event; the list is
        /// empty, not null, when none match.
        /// </summary>
        public List<LinkedPrograms> GetLinkedPrograms(int customCategorItemId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<LinkedPrograms>().Where(c => c.customCategoryItemId == customCategorItemId && c.eventId == eventId).ToList();
            }
        }

        /// <summary>
        /// Returns only the top-level category ids of the event (folderId 0), as strings, in the
        /// same order that GetInformationListTitle uses for the full rows. The CASE gives 0 to rows
        /// whose folderName is null or non-empty and 1 to rows whose folderName is the empty
        /// string, so empty-string names sort after all others; within each bucket rows sort by
        /// folderName, then SortOrder, then Name, case-insensitively.
        /// </summary>
        public List<string> GetInformationListWithoutFolder(int eventId)
        {
            lock (conn)
            {
                return conn.Query<CustomCategories>("SELECT * FROM CustomCategories where eventId = " + eventId + " and folderId = 0 ORDER BY case when [folderName] is null or  [folderName] !='' then 0 else 1 end  , [folderName] COLLATE NOCASE ,SortOrder COLLATE NOCASE,Name COLLATE NOCASE asc;").Select(Information => Information.customCategoryItemId.ToString()).ToList(); ;
            }
        }

        /// <summary>
        /// Lists the ids, as strings, of the categories inside one folder of the event, ordered by
        /// SortOrder and then by Name without regard to case.
        /// </summary>
        public List<string> GetInformationListForFolder(int folderId, int EventId)
        {
            lock (conn)
            {
                return conn.Query<CustomCategories>("SELECT * FROM CustomCategories where folderId = " + folderId + " And eventId = " + EventId + " ORDER BY SortOrder, Name COLLATE NOCASE asc;").Select(CustomCategories => CustomCategories.customCategoryItemId.ToString()).ToList();
            }

        }


        /// <summary>
        /// Same query and order as GetInformationListWithoutFolder, but returns the whole
        /// CustomCategories rows instead of their ids.
        /// </summary>
        public List<CustomCategories> GetInformationListTitle(int eventId)
        {
            lock (conn)
            {
                return conn.Query<CustomCategories>("SELECT * FROM CustomCategories where eventId = " + eventId + " and folderId = 0 ORDER BY case when [folderName] is null or  [folderName] !='' then 0 else 1 end  , [folderName] COLLATE NOCASE ,SortOrder COLLATE NOCASE,Name COLLATE NOCASE asc;");
            }
        }

        /// <summary>
        /// Whole-row counterpart of GetInformationListForFolder, with the same filter and order.
        /// </summary>
        public List<CustomCategories> GetInformationListTitleForFolder(int folderId, int EventId)
        {
            lock (conn)
            {
                return conn.Query<CustomCategories>("SELECT * FROM CustomCategories where folderId = " + folderId + " And eventId = " + EventId + " ORDER BY SortOrder, Name COLLATE NOCASE asc;");
            }

        }

        /// <summary>
        /// Inserts the dialogue as a new row and returns the value from Insert.
        /// </summary>
        public int SaveDialogue(Dialogue dialogue)
        {
            lock (conn)
            {
                return conn.Insert(dialogue);
            }
        }


        /// <summary>
        /// Removes every dialogue row with this NotificationId; the statement runs through Query
        /// and the returned list is ignored.
        /// </summary>
        public void deleteDialogue(int notificationId)
        {
            lock (conn)
            {
                conn.Query<Dialogue>("Delete from Dialogue where NotificationId =" + notificationId);


            }
        }

        /// <summary>
        /// Removes the child questions of one questionnaire, that is the rows whose
        /// ParentQuestionnaireId points at it.
        /// </summary>
        public void DeleteSubDialogues(int ParentSurveyId)
        {
            lock (conn)
            {
                conn.Query<Dialogue>("Delete from Dialogue where ParentQuestionnaireId =" + ParentSurveyId);
            }
        }
        /// <summary>
        /// Removes dialogue rows across all events whose TextAnswer is either empty or null, so
        /// both forms of "no answer" are covered.
        /// </summary>
        public void DeleteUnAnsweredDialogues()
        {
            lock (conn)
            {
                conn.Query<Dialogue>("Delete from Dialogue where TextAnswer='' or TextAnswer IS NULL");
            }
        }
        /// <summary>
        /// Clears the whole Dialogue table for every event.
        /// </summary>
        public void DeleteAllDialogues()
        {
            lock (conn)
            {
                conn.DeleteAll<Dialogue>();
            }
        }

        /// <summary>
        /// Event-scoped form of DeleteUnAnsweredDialogues; the parentheses make the event filter
        /// apply to both the empty and the null case.
        /// </summary>
        public void DeleteUnAnsweredDialgouesForEvent(int eventId)
        {
            lock (conn)
            {
                conn.Query<Dialogue>("Delete from Dialogue where (TextAnswer='' OR TextAnswer IS NULL) AND eventId =" + eventId);
            }
        }

        /// <summary>
        /// Removes every dialogue row of the event, answered or not.
        /// </summary>
        public void DeleteAllDialoguesForEvent(int eventId)
        {
            lock (conn)
            {
                conn.Query<Dialogue>("Delete from Dialogue where eventId =" + eventId);
            }
        }

        /// <summary>
        /// Overwrites the stored row that has n's NotificationId with n's content and the given
        /// eventId. Fields not copied below, such as isRead and TextAnswer, keep their stored
        /// values, so a refresh from new data does not reset them. Returns 0 without inserting when
        /// no row matches.
        /// </summary>
        public int UpdateDialogue(Dialogue n, int eventId)
        {

            lock (conn)
            {

                // If several rows share the NotificationId, only the first one returned is
                // updated.
                List<Dialogue> dialogues = (from c in conn.Table<Dialogue>() where c.NotificationId == n.NotificationId select c).ToList();
                if (dialogues != null)
                {
                    if (dialogues.Count > 0)
                    {
                        Dialogue dialogue = dialogues[0];
                        dialogue.eventId = eventId;
                        dialogue.NotificationId = n.NotificationId;
                        dialogue.Title = n.Title;
                        dialogue.Description = n.Description;
                        dialogue.Created = n.Created;
                        dialogue.NotificationType = n.NotificationType;
                        dialogue.NotificationGroup = n.NotificationGroup;
                        dialogue.Group = n.Group;
                        dialogue.SortOrder = n.SortOrder;
                        dialogue.ThumbnailUrl = n.ThumbnailUrl;
                        dialogue.Code = n.Code;
                        dialogue.ImageUrl = n.ImageUrl;
                        dialogue.EnableClientShowResults = n.EnableClientShowResults;
                        dialogue.EnableResponseAnonymously = n.EnableResponseAnonymously;
                        dialogue.IsRespondOnlyOnce = n.IsRespondOnlyOnce;
                        dialogue.IndentityId = n.IndentityId;
                        dialogue.ParentQuestionnaireId = n.ParentQuestionnaireId;
                        dialogue.IsAllowNoResponse = n.IsAllowNoResponse;
                        return conn.Update(dialogue);
                    }
                }

                return 0;
            }


        }


        /// <summary>
        /// Sets NotificationDatetime on the first Utility row of event id; returns 0 when the event
        /// has no Utility row, because this method never creates one.
        /// </summary>
        public int UpdateDialogueDatetime(int id, DateTime time)
        {
            lock (conn)
            {
                List<Utility> differencedateList = (from c in conn.Table<Utility>() where c.eventId == id select c).ToList();
                if (differencedateList != null)
                {
                    if (differencedateList.Count > 0)
                    {
                        var differencedatetime = differencedateList[0];
                        differencedatetime.NotificationDatetime = time;

                        return conn.Update(differencedatetime);
                    }

                }
                return 0;
            }



        }

        /// <summary>
        /// Same pattern as UpdateDialogueDatetime, but it changes only SocialDatetime.
        /// </summary>
        public int UpdateSocialDatetime(int id, DateTime time)
        {
            lock (conn)
            {
                List<Utility> differencedateList = (from c in conn.Table<Utility>() where c.eventId == id select c).ToList();
                if (differencedateList != null)
                {
                    if (differencedateList.Count > 0)
                    {
                        var differencedatetime = differencedateList[0];
                        differencedatetime.SocialDatetime = time;
                        return conn.Update(differencedatetime);
                    }

                }
                return 0;
            }



        }

        /// <summary>
        /// Same pattern again, for GamificationDateTime.
        /// </summary>
        public int UpdateGamificationDatetime(int eventid, DateTime time)
        {
            lock (conn)
            {
                List<Utility> differencedateList = (from c in conn.Table<Utility>() where c.eventId == eventid select c).ToList();
                if (differencedateList != null)
                {
                    if (differencedateList.Count > 0)
                    {
                        var differencedatetime = differencedateList[0];
                        differencedatetime.GamificationDateTime = time;

                        return conn.Update(differencedatetime);
                    }

                }
                return 0;
            }



        }

        /// <summary>
        /// Marks the first dialogue with this id as read and returns the row count from Update, or
        /// 0 when the id is unknown.
        /// </summary>
        public int updateIsRead(int notificatonId)
        {
            lock (conn)
            {
                List<Dialogue> notification = (from c in conn.Table<Dialogue>() where c.NotificationId == notificatonId select c).ToList();

                if (notification != null)
                {
                    if (notification.Count > 0)
                    {
                        var item = notification[0];
                        item.isRead = true;
                        return conn.Update(item);
                    }
                }

                return 0;
            }
        }


        /// <summary>
        /// Returns all dialogues of the event. The CASE puts rows whose Group is the empty string
        /// after the rest; the others sort by Group ignoring case, then by SortOrder, with the
        /// newest Created first on ties. For example, groups "b", null and "" come out as null,
        /// then "b", then "".
        /// </summary>
        public List<Dialogue> GetDialogues(int eventId)
        {

            lock (conn)
            {

                return conn.Query<Dialogue>("SELECT * FROM Dialogue where eventId = " + eventId + " ORDER BY case when [Group] is null or [Group] !='' then 0 else 1 end  ,[Group] COLLATE NOCASE ,SortOrder ASC, Created DESC;");
            }
        }

        /// <summary>
        /// Returns the first dialogue with the id, or null when none exists, so callers must check
        /// for null.
        /// </summary>
        public Dialogue GetItemFromDialogues(int notificatonId)
        {
            lock (conn)
            {
                List<Dialogue> notification = (from c in conn.Table<Dialogue>() where c.NotificationId == notificatonId select c).ToList();
                return notification.Count > 0 ? notification[0] : null;
            }
        }


        /// <summary>
        /// Selects the event's dialogues whose NotificationType is exactly "Questionnaire"; the
        /// string comparison is case-sensitive in LINQ.
        /// </summary>
        public List<Dialogue> GetSurveyItems(int eventId)
        {

            lock (conn)
            {

                return conn.Table<Dialogue>().Where(x => x.NotificationType == "Questionnaire" && x.eventId == eventId).ToList();
            }

        }


        /// <summary>
        /// Returns every child row of the questionnaire, from any event.
        /// </summary>
        public List<Dialogue> GetSubNotificationsForSurvey(int ParentSurveyId)
        {

            lock (conn)
            {

                return conn.Query<Dialogue>("SELECT * FROM Dialogue where ParentQuestionnaireId=" + ParentSurveyId).ToList();
            }

        }

        /// <summary>
        /// Same rows as GetSubNotificationsForSurvey, reduced to their NotificationId values.
        /// </summary>
        public List<int> GetSubNotificationIdsForSurvey(int ParentSurveyId)
        {

            lock (conn)
            {

                return conn.Query<Dialogue>("SELECT * FROM Dialogue where ParentQuestionnaireId=" + ParentSurveyId).Select(x => x.NotificationId).ToList();
            }

        }


        /// <summary>
        /// Unread items of the event; ParentQuestionnaireId 0 keeps only top-level items, so
        /// questions inside a questionnaire are left out.
        /// </summary>
        public List<Dialogue> GetUnreadItemsFromDialogue(int eventID)
        {
            lock (conn)
            {

                return conn.Table<Dialogue>().Where(c => c.isRead == false && c.eventId == eventID && c.ParentQuestionnaireId == 0).ToList();
            }
        }


        /// <summary>
        /// Matches on Group across all events; on any exception it logs the message and returns
        /// null instead of an empty list.
        /// </summary>
        public List<Dialogue> GetItemFromDialoguesByGroupName(string group)
        {
            try
            {
                lock (conn)
                {
                    // The OrderByDescending call replaces the earlier OrderBy, so the rows come
                    // back sorted by Created, newest first.
                    return conn.Table<Dialogue>().Where(c => c.Group == group).OrderBy(c => c.SortOrder).OrderByDescending(c => c.Created).ToList();
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("error:" + e.Message);
                return null;
            }




        }

        /// <summary>
        /// Event-scoped overload with the same sort and the same null-on-error result.
        /// </summary>
        public List<Dialogue> GetItemFromDialoguesByGroupName(string group, int eventId)
        {
            try
            {
                lock (conn)
                {
                    return conn.Table<Dialogue>().Where(c => c.Group == group && c.eventId == eventId).OrderBy(c => c.SortOrder).OrderByDescending(c => c.Created).ToList();
                }
            }
            catch (Exception e)
            {
                Logger.PrintErrorMessage("error:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the MyProgram value of the first Programs row that matches both the program item
        /// and the event, and 0 when no row matches.
        /// </summary>
        public int getStatusOfStar(int ProgramId, int eventId)
        {

            lock (conn)
            {

                List<Programs> programatitemidList = (from c in conn.Table<Programs>() where c.programItemId == ProgramId && c.eventId == eventId select c).ToList();

                if (programatitemidList != null)
                {
                    if (programatitemidList.Count > 0)
                    {


                        return programatitemidList[0].MyProgram;
                    }

                }

                return 0;
            }
        }

    }



}
