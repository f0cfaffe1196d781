using EventApp.Core.Model;
using EventApp.Models;
using RenleDex.Forms.Models;
using SQLite;

namespace EventApp.Core.HelperClasses
{
    // Brings an older event database to the current version: sqlite-net's CreateTable adds the tables and columns
    // that the database lacks and keeps the rows it holds.
    class DBVersionUpdateCurrentTables : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (var conn = new SQLiteConnection(dbPath))
            {
                conn.CreateTable<NewsFeeds>();
                conn.CreateTable<ApplicationInfo>();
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
                conn.CreateTable<Notes>();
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
                conn.CreateTable<ProgramQuestion>();
                conn.CreateTable<ProgramQuestionOption>();
                conn.CreateTable<ProgramQuestionResponse>();
                conn.CreateTable<LiveStreaming>();
                conn.CreateTable<ScaleStatementDimensions>();
                conn.CreateTable<UserStateStore>();
                conn.CreateTable<VirtualMeetingDetails>();
                conn.CreateTable<VODDetails>();
                SQLClient.CreateFTSTables(conn);
            }
        }
    }
}
