using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Core.Model
{
    public class EventGamificationRule
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int EventId { get; set; }
        public int RuleId { get; set; }
        public GamificationRule Rule { get; set; }
        public int Points { get; set; }
        public string Frequency { get; set; }
    }

    public class GamificationRuleResponse
    {
        public bool Success { get; set; }
    }

    public class PostGamificationRule
    {
        public string RuleId { get; set; }
        public string ItemId { get; set; }

        public PostGamificationRule(string ruleId, string itemId)
        {
            RuleId = ruleId;
            ItemId = itemId;
        }
    }

    public class EventLeaderboard
    {
        [PrimaryKey]
        public int EventId { get; set; }
        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public MyGamificationRank MyRank { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<LeaderboardParticipant> LeaderboardParticipants { get; set; }
    }

    public class MyGamificationRank
    {
        [PrimaryKey, ForeignKey(typeof(EventLeaderboard))]
        public int EventId { get; set; }
        public int MyRank { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<ParticipantGamificationPoint> ParticipantGamificationPoints { get; set; }
    }

    public class LeaderboardParticipant
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [ForeignKey(typeof(EventLeaderboard))]
        public int EventId { get; set; }
        public int ParticipantId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Company { get; set; }
        public string IconUrl { get; set; }
        public int Points { get; set; }
        public int Rank { get; set; }
    }

    public class ParticipantGamificationPoint
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [ForeignKey(typeof(MyGamificationRank))]
        public int EventId { get; set; }
        public int RuleId { get; set; }
        public string ItemId { get; set; }
        public int Points { get; set; }
        public bool SynchedWithServer { get; set; }

        public ParticipantGamificationPoint()
        {
        }

        public ParticipantGamificationPoint(int ruleId, int eventId, string itemId, int points, bool synchedWithServer)
        {
            RuleId = ruleId;
            EventId = eventId;
            ItemId = itemId;
            Points = points;
            SynchedWithServer = synchedWithServer;
        }
    }
}
