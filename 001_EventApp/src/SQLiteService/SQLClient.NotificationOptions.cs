/*
 * Stores and updates event data in a local SQLite database through a shared connection field,
 * `conn`: program bookmarks, notification options and their scale dimensions, dialogue text
 * answers, and per-event utility timestamps. Almost every method locks on `conn`, so calls from
 * different threads run one at a time. Most update methods follow the same pattern. They query
 * matching rows, change only the first one, and return the affected-row count from `Update`, or 0
 * when nothing matched. That return value lets callers tell "updated" from "not found".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;

namespace EventApp
{
    public partial class SQLClient
    {
        /// <summary>
        /// Toggles the MyProgram flag on the first program row that matches both the program id and
        /// the event id. A value of 0 becomes 1, and any other value (1, or say 2) becomes 0. The
        /// method returns the updated-row count, or 0 when no row matches.
        /// </summary>
        public int IsMyProgram(int ProgramId, int eventId)
        {
            lock (conn)
            {
                List<Programs> checkDataExist = conn.Table<Programs>().Where(c => c.programItemId == ProgramId && c.eventId == eventId).ToList();
                if (checkDataExist != null && checkDataExist.Count > 0)
                {
                var item = checkDataExist[0];
                item.MyProgram = item.MyProgram == 0 ? 1 : 0;
                return conn.Update(item);
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets MyProgram to the given status instead of toggling it. The status is not
        /// range-checked, so any int passed in is stored as is.
        /// </summary>
        public int IsMyProgram(int ProgramId, int status, int eventId)
        {

            lock (conn)
            {
                List<Programs> checkDataExist = conn.Table<Programs>().Where(c => c.programItemId == ProgramId && c.eventId == eventId).ToList();
                if (checkDataExist != null && checkDataExist.Count > 0)
                {
                    var item = checkDataExist[0];
                    item.MyProgram = status;                    
                    return conn.Update(item);

                }
            }
            return 0;
        }

        /// <summary>
        /// Inserts a new option row without checking for an existing one, so saving the same option
        /// twice gives two rows. It returns the insert count from the connection.
        /// </summary>
        public int SaveNotificationOption(NotificationOptions notificationOption)
        {
            lock (conn)
            {
                return conn.Insert(notificationOption);
            }
        }

        /// <summary>
        /// Runs a raw SQL delete through `Query` and discards the result. Every dimension row for
        /// this notification id is removed, whatever its event.
        /// </summary>
        public void DeleteNotificationDimension(int notificationId)
        {
            lock (conn)
            {
                var data = conn.Query<ScaleStatementDimensions>("Delete from ScaleStatementDimensions where NotificationId=?", notificationId);
            }
        }

        public int SaveNotificationDimension(ScaleStatementDimensions notDimension)
        {
            lock (conn)
            {
                return conn.Insert(notDimension);
            }
        }

        /// <summary>
        /// Returns the dimensions ordered by Value ascending, so a caller that builds a scale gets
        /// the points from lowest to highest.
        /// </summary>
        public List<ScaleStatementDimensions> GetNotificationDimension(int notificationId,int eventId)
        {
            lock (conn)
            {
                return conn.Table<ScaleStatementDimensions>().Where(c => c.NotificationId == notificationId && c.EventId == eventId).OrderBy(c => c.Value).ToList();
            }
        }


        #region Update Notification option
        /// <summary>
        /// Finds the existing row by NotificationItemId alone, not by event. It copies
        /// NotificationId and Text from the argument onto the first match, keeping that row's other
        /// columns (such as IsSelected) unchanged.
        /// </summary>
        public int UpdateNotificationOption(NotificationOptions notificaitonOption)
        {
            lock (conn)
            {
                List<NotificationOptions> checkDataExist = conn.Table<NotificationOptions>().Where(v => v.NotificationItemId == notificaitonOption.NotificationItemId).ToList();
                if (checkDataExist != null && checkDataExist.Count > 0)
                {
                    var item = checkDataExist[0];
                    item.NotificationId = notificaitonOption.NotificationId;
                    item.NotificationItemId = notificaitonOption.NotificationItemId;
                    item.Text = notificaitonOption.Text;

                    return conn.Update(item);
                }
            }
            return 0;
        }
        #endregion

        #region Delete notification option
        /// <summary>
        /// Removes every option of the notification across all events, the same way the dimension
        /// delete does.
        /// </summary>
        public void DeleteNotificationOptions(int notificationId)
        {
            lock (conn)
            {
                var data = conn.Query<NotificationOptions>("Delete from NotificationOptions where NotificationId=?", notificationId);
            }
        }
        #endregion

        #region Get Notification Options
        /// <summary>
        /// Filters on both item id and event id. The result is a list because nothing here enforces
        /// uniqueness.
        /// </summary>
        public List<NotificationOptions> GetNotificationByNotificationItemId(int notificationItemId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<NotificationOptions>().Where(c => c.NotificationItemId == notificationItemId && c.eventId == eventId).ToList();
            }
        }

        public List<NotificationOptions> GetNotificationOptionsItem(int notificationId, int eventId)
        {
            lock (conn)
            {
                return conn.Table<NotificationOptions>().Where(c => c.NotificationId == notificationId && c.eventId == eventId).ToList();
            }
        }

        #endregion

        #region Update Answer Status
        /// <summary>
        /// Gives single-choice behaviour. Every option of the notification is set to unselected
        /// first, then only the chosen item is marked. The return value is the count from that
        /// final update only, not from the clearing pass.
        /// </summary>
        public int IsSelectedSingleNotificationOption(int notificatonId, int notificatonItemId)
        {
            lock (conn)
            {
                List<NotificationOptions> checkDataExist = conn.Table<NotificationOptions>().Where(c => c.NotificationId == notificatonId).ToList();
                if (checkDataExist != null && checkDataExist.Count > 0)
                {
                    foreach (var item in checkDataExist)
                    {
                        item.IsSelected = 0;
                        conn.Update(item);
                    }

                    // Looks up the chosen item among the same notification's options. Indexing [0]
                    // assumes that item id belongs to this notification.
                    var notificationOption = conn.Table<NotificationOptions>().Where(c => c.NotificationId == notificatonId && c.NotificationItemId == notificatonItemId).ToList()[0];
                    notificationOption.IsSelected = 1;
                    return conn.Update(notificationOption);
                }
            }
            return 0;
        }

        /// <summary>
        /// Gives multiple-choice behaviour. Only the named item's flag is set, to the value passed
        /// in, and the other options are left as they are. Passing 0 deselects the item.
        /// </summary>
        public int IsSelectedMultipleNotificationOption(int notificatonId, int notificatonItemId, int IsSelected)
        {
            lock (conn)
            {
                List<NotificationOptions> checkDataExist = conn.Table<NotificationOptions>().Where(c => c.NotificationId == notificatonId && c.NotificationItemId == notificatonItemId).ToList();
                if (checkDataExist != null && checkDataExist.Count > 0)
                {
                var item = checkDataExist[0];
                item.IsSelected = IsSelected;                
                return conn.Update(item);                
                }
            }
            return 0;
        }

        /// <summary>
        /// Stores the free-text answer on the first dialogue row for the notification. It returns 0
        /// when the notification has no dialogue row.
        /// </summary>
        public int IsTextAnswerNotification(int notificatonId,string AnswerText)
        {
            lock (conn)
            {
                List<Dialogue> checkDataExist = conn.Table<Dialogue>().Where(c => c.NotificationId == notificatonId).ToList();
                if (checkDataExist != null && checkDataExist.Count > 0)
                {
                    var item = checkDataExist[0];
                    item.TextAnswer = AnswerText;
                    return conn.Update(item);
                }
            }
            return 0;
        }
        #endregion

        #region Selected Options
        /// <summary>
        /// Returns the item ids of the selected options, for example [3, 5] when items 3 and 5 have
        /// IsSelected = 1. The rows are filtered in the database query, and the projection to ids
        /// then runs in memory.
        /// </summary>
        public List<int> GetSelectedOptions(int notificationId)
        {
            return conn.Table<NotificationOptions>().Where(c => c.NotificationId == notificationId && c.IsSelected == 1).ToList().Select(a => a.NotificationItemId).ToList();
        }
        #endregion

        /// <summary>
        /// Writes back a whole list of options edited by the caller, such as new rank positions.
        /// `UpdateAll` matches each object to its row by primary key and returns the total number
        /// of rows updated.
        /// </summary>
        public int SaveRankDialogueResponse(List<NotificationOptions> options)
        {
            lock (conn)
            {
                return conn.UpdateAll(options);
            }
        }

        #region Save Scale Responses
        /// <summary>
        /// Same write-back as the rank response, used for scale statements. Callers are expected to
        /// pass option objects that were already loaded from the table, so that their keys match.
        /// </summary>
        public int SaveScalingDialougeResponse(List<NotificationOptions> statements)
        {
            lock (conn)
            {
                return conn.UpdateAll(statements);
            }
        }
        #endregion

        #region Save Utilities
        /// <summary>
        /// Inserts a utility row. The update methods below only change rows that already exist, so
        /// this must run first for an event.
        /// </summary>
        public int SaveUtility(Utility utility)
        {
            lock (conn)
            {
                return conn.Insert(utility);
            }
        }
        #endregion

        #region Update Utilities
        /// <summary>
        /// Stamps the custom-category time on the first utility row for the event, so later code
        /// can compare it against newer server data. It returns 0 if the event has no utility row
        /// yet.
        /// </summary>
        public int UpdatecustomCategoryDatetime(int id, DateTime time)
        {
            lock (conn)
            {
                List<Utility> check = conn.Table<Utility>().Where(c => c.eventId == id).ToList();
                if (check != null && check.Count > 0)
                {
                var item = check[0];
                item.customCategoryDatetime = time;
                return conn.Update(item);                
                }
            }
            return 0;
        }

        /// <summary>
        /// Same lookup as the custom-category stamp, but it writes ProgramDatetime.
        /// </summary>
        public int UpdateProgramDatetime(int id, DateTime time)
        {
            lock (conn)
            {
                List<Utility> check = conn.Table<Utility>().Where(c => c.eventId == id).ToList();
                if (check != null && check.Count > 0)
                {
                var item = check[0];
                item.ProgramDatetime = time;
                return conn.Update(item);                
                }
            }
            return 0;
        }

        /// <summary>
        /// Brand time is not per event. It is stored on the fixed utility row with utilityId 1.
        /// </summary>
        public int UpdateBrandDatetime(DateTime time)
        {
            lock (conn)
            {
                List<Utility> check = conn.Table<Utility>().Where(c => c.utilityId == 1).ToList();
                if (check != null && check.Count > 0)
                {
                var item = check[0];
                item.BrandDatetime = time;
                return conn.Update(item);                
                }
            }
            return 0;
        }

        /// <summary>
        /// Stamps the ticket refresh time for one event. The matching and return value are the same
        /// as for the other timestamp updates.
        /// </summary>
        public int UpdateMyTicketDatetime(int eventId, DateTime time)
        {
            lock (conn)
            {
                List<Utility> check = conn.Table<Utility>().Where(c => c.eventId == eventId).ToList();
                if (check != null && check.Count > 0)
                {
                var item = check[0];
                item.MyTicketDatetime = time;
                return conn.Update(item);                
                }
            }
            return 0;
        }

        /// <summary>
        /// Any exception from the query, for example a missing table, becomes an empty list.
        /// Callers therefore see "no utility yet" rather than an error.
        /// </summary>
        public List<Utility> GetUtility(int id)
        {
            lock (conn)
            {
                try
                {
                    return conn.Table<Utility>().Where(c => c.eventId == id).ToList();
                }
                catch (Exception)
                {
                    return new List<Utility>();
                }
            }
        }

        /// <summary>
        /// Reads the global utility row (utilityId 1) that holds the brand time. Failures are
        /// handled the same way, by returning an empty list.
        /// </summary>
        public List<Utility> GetUtility()
        {
            lock (conn)
            {
                try
                {
                    return conn.Table<Utility>().Where(c => c.utilityId == 1).ToList();
                }
                catch (Exception)
                {
                    return new List<Utility>();
                }
            }
        }
        #endregion
    }
}
