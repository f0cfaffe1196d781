using System;
using System.Collections.Generic;
using EventApp.Models;
using RenleDex.Forms.Models;

namespace RenleDex.Forms.Interfaces
{
    public interface IChatSQLClient
    {
        Participants GetParticipant(int participantId);
        List<ChatParticipant> ListChatParticipants();
        bool MessageExistsInChat(string key);
        void SaveMessage(ChatMessage chatMessage);
        List<ChatMessage> GetMessagesByParticipantId(int participantId);
        void ChangeLastMessageRead(int participantId, DateTime lastMessageRead);
        void BlockChatParticipant(int participantId);
        void UnblockChatParticipant(int participantId);
        void SaveInteractionsCount(RecentActivityCount recentActivityCount);
        RecentActivityCount GetInteractionsCount();
        void RestoreConnection();
    }
}
