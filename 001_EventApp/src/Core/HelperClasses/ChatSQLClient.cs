using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using RenleDex.Forms.Interfaces;
using RenleDex.Forms.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// The chat's tables (messages, chat participants, the feed interactions seen) in the current event database.
    /// </summary>
    public class ChatSQLClient : IChatSQLClient
    {
        protected SQLiteConnection conn;
        private static ChatSQLClient Instance;

        public ChatSQLClient()
        {
            try
            {
                conn = new SQLiteConnection(DBFactory.dbPath, true);
            }
            catch (Exception er)
            {
                Logger.PrintErrorMessage("ChatSQLClient Error : " + er.Message);
            }
        }

        public static ChatSQLClient getInstance()
        {
            if (Instance == null || Instance.conn == null)
            {
                Instance = new ChatSQLClient();
            }
            return Instance;
        }

        public static void DisposeSQLClient(bool dispose = false)
        {
            if (dispose && Instance != null && Instance.conn != null)
            {
                Instance.conn.Close();
                Instance.conn.Dispose();
            }
            Instance = null;
        }

        /// <summary>
        /// Opens the connection again, on the database of the app now current.
        /// </summary>
        public void RestoreConnection()
        {
            conn = new SQLiteConnection(DBFactory.dbPath, true);
        }

        public Participants GetParticipant(int participantId)
        {
            lock (conn)
            {
                return conn.Table<Participants>().Where(x => x.ParticipantId == participantId).FirstOrDefault();
            }
        }

        #region Chat participants

        public void SaveChatParticipant(ChatParticipant chatParticipant)
        {
            lock (conn)
            {
                conn.InsertOrReplace(chatParticipant);
            }
        }

        public void UpdateChatParticipant(ChatParticipant chatParticipant)
        {
            lock (conn)
            {
                conn.Update(chatParticipant);
            }
        }

        public ChatParticipant GetChatParticipantById(int participantId)
        {
            lock (conn)
            {
                return conn.Table<ChatParticipant>().Where(x => x.Id == participantId).FirstOrDefault();
            }
        }

        public List<ChatParticipant> ListChatParticipants()
        {
            lock (conn)
            {
                return conn.Table<ChatParticipant>().OrderByDescending(x => x.LastMessageReceived).ToList();
            }
        }

        public void RemoveChatParticipants()
        {
            lock (conn)
            {
                conn.DeleteAll<ChatParticipant>();
            }
        }

        public bool ParticipantExistsInChat(int participantId)
        {
            return GetChatParticipantById(participantId) != null;
        }

        public bool IsParticipantBlocked(int participantId)
        {
            var chatParticipant = GetChatParticipantById(participantId);
            return chatParticipant != null && chatParticipant.Blocked;
        }

        public void BlockChatParticipant(int participantId)
        {
            SetBlocked(participantId, true);
        }

        public void UnblockChatParticipant(int participantId)
        {
            SetBlocked(participantId, false);
        }

        private void SetBlocked(int participantId, bool blocked)
        {
            var chatParticipant = GetChatParticipantById(participantId) ?? new ChatParticipant { Id = participantId };
            chatParticipant.Blocked = blocked;
            SaveChatParticipant(chatParticipant);
        }

        public void ChangeLastMessageReceived(int participantId, DateTime lastMessageReceived)
        {
            var chatParticipant = GetChatParticipantById(participantId);
            if (chatParticipant != null)
            {
                chatParticipant.LastMessageReceived = lastMessageReceived;
                UpdateChatParticipant(chatParticipant);
            }
        }

        public void ChangeLastMessageRead(int participantId, DateTime lastMessageRead)
        {
            var chatParticipant = GetChatParticipantById(participantId);
            if (chatParticipant != null)
            {
                chatParticipant.LastMessageRead = lastMessageRead;
                UpdateChatParticipant(chatParticipant);
            }
        }

        /// <summary>
        /// The number of conversations with a message received after the user last read them.
        /// </summary>
        public int UnreadMessageCount()
        {
            lock (conn)
            {
                return conn.Table<ChatParticipant>().ToList().Count(x => !x.Blocked && x.LastMessageReceived > x.LastMessageRead);
            }
        }

        #endregion

        #region Messages

        public bool MessageExistsInChat(string key)
        {
            lock (conn)
            {
                return conn.Table<ChatMessage>().Where(x => x.Key == key).Count() > 0;
            }
        }

        public void SaveMessage(ChatMessage chatMessage)
        {
            lock (conn)
            {
                conn.Insert(chatMessage);
            }
        }

        public void SaveAllMessages(List<ChatMessage> chatMessages)
        {
            lock (conn)
            {
                conn.InsertAll(chatMessages);
            }
        }

        public List<ChatMessage> GetMessagesByParticipantId(int participantId)
        {
            lock (conn)
            {
                return conn.Table<ChatMessage>().Where(x => x.FromPId == participantId || x.ToPId == participantId)
                    .OrderBy(x => x.Timestamp).ToList();
            }
        }

        #endregion

        #region Feed interactions seen

        public void SaveInteractionsCount(RecentActivityCount recentActivityCount)
        {
            lock (conn)
            {
                conn.DeleteAll<RecentActivityCount>();
                conn.Insert(recentActivityCount);
            }
        }

        public RecentActivityCount GetInteractionsCount()
        {
            lock (conn)
            {
                return conn.Table<RecentActivityCount>().FirstOrDefault();
            }
        }

        #endregion
    }
}
