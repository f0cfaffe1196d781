/*
 * Awards, stores, syncs and totals gamification points for one event, using SQLClient for local
 * rows, APIClient for the server and AndroidSecureStorage for a per-event threshold level.
 * EarnPoints looks up the rule, applies its frequency limit, posts to the server and then records
 * the points locally through SavePointsToDB, passing false for syncWithServer when the post
 * failed. SyncPointsToServer later resubmits rows still marked unsynced. Totals and per-rule sums
 * count only synced rows. IsAThresHoldAchieved compares that total against the stored level times
 * Utils.PointsMessageThreshold and advances the level, and UpdateOnGamificationChanged resets the
 * level to "1" when the total is zero.
 */
using EventApp.Core.HelperClasses;
using EventApp.Core.Model;
using EventApp.HelperClasses;
using RenleDex.Forms.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EventApp.Core.Gamification
{
    public class GamificationClass : IGamification
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that; the public constructor can
        /// still make separate objects.
        /// </summary>
        static GamificationClass instance;
        public static GamificationClass Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GamificationClass();
                }
                return instance;
            }
        }
        public GamificationClass()
        {

        }
        public static bool ShowWelcomePoints = false;
        /// <summary>
        /// Returns false when no menu event with this id exists locally; otherwise returns its
        /// EnableGamification flag.
        /// </summary>
        public bool GetIfGamificationEnabled(int GlobleEventId)
        {
            var menuEvent = SQLClient.getInstance().GetItemFromMenuEventList(GlobleEventId);
            if (menuEvent == null)
                return false;
            return menuEvent.EnableGamification;
        }

        /// <summary>
        /// Stores one local points row after the same rule lookup and frequency checks as
        /// EarnPoints, and returns silently when the rule is missing or the limit is already
        /// reached.
        /// </summary>
        public void SavePointsToDB(int ruleId, int eventId, string itemId,bool syncWithServer = true, int multiplierCount = 1)
        {
            // ToList yields an empty list rather than null when no rule matches, so the Count test
            // below is what decides.
            var gamificationRule = SQLClient.getInstance().GetEventGamificationRules(eventId).Where(x => x.RuleId == ruleId).ToList();

            EventGamificationRule rule;

            if (gamificationRule != null && gamificationRule.Count > 0)
            {
                // If several rules share the id, the first match is used.
                rule = gamificationRule.FirstOrDefault();
            }
            else
            {
                return;
            }

            // A Frequency of "1" blocks the award when any point already exists for this rule and
            // event, whatever the item. Trim tolerates padding, but a null Frequency throws here.
            if (rule.Frequency.Trim() == "1" && SQLClient.getInstance().GetParticipantEventPoint(ruleId, eventId) != null)
            {
                return;
            }

            // A Frequency of "N" blocks only a repeat for the same item id, so each distinct item
            // can earn the rule once. Any other Frequency value applies no limit.
            if (rule.Frequency.Trim() == "N" && SQLClient.getInstance().GetParticipantEventPoint(ruleId, itemId, eventId) != null)
            {
                return;
            }

            // For example, a rule worth 10 with multiplierCount 3 stores 30; the default
            // multiplier of 1 stores the rule's plain Points.
            var score = rule.Points  * multiplierCount;
            ParticipantGamificationPoint participantPoint = new ParticipantGamificationPoint(
                                                                    ruleId, eventId, itemId, score, syncWithServer);

            SQLClient.getInstance().SaveParticipantEventPoints(participantPoint);
        }

        /// <summary>
        /// Returns false without contacting the server when the rule is missing or its frequency
        /// limit applies. Otherwise it returns the server's result and saves the points locally in
        /// both outcomes.
        /// </summary>
        public async Task<bool> EarnPoints(string auth, int ruleId, string itemId, int eventId)
        {
            var gamificationRule = SQLClient.getInstance().GetEventGamificationRules(eventId).Where(x => x.RuleId == ruleId).ToList();

            EventGamificationRule rule;

            if (gamificationRule != null && gamificationRule.Count > 0)
            {
                rule = gamificationRule.FirstOrDefault();
            }
            else
            {
                return false;
            }

            if (rule.Frequency.Trim() == "1" && SQLClient.getInstance().GetParticipantEventPoint(ruleId, eventId) != null)
            {
                return false;
            }

            if (rule.Frequency.Trim() == "N" && SQLClient.getInstance().GetParticipantEventPoint(ruleId, itemId, eventId) != null)
            {
                return false;
            }

            // The rule id is sent as a string together with the item id.
            var gameficationrule = new PostGamificationRule(Convert.ToString(ruleId), itemId);

            var result = await APIClient.getInstance().SubmitGamificaitonRule(auth, gameficationrule);

            if (result)
            {
                // SavePointsToDB repeats the lookup and frequency checks, which still pass unless
                // a matching row was saved during the await.
                SavePointsToDB(ruleId, eventId, itemId);
            }
            else
            {
                // The row is stored with syncWithServer false. SyncPointsToServer later resubmits
                // rows whose SynchedWithServer is false.
                SavePointsToDB(ruleId, eventId, itemId, false);
            }
            return result;
        }
        /// <summary>
        /// Posts each unsynced row of this event one at a time, awaiting each post. Rows the server
        /// accepts are marked synced and updated locally, and rejected rows stay pending for a
        /// later call.
        /// </summary>
        public async Task SyncPointsToServer(string auth, int eventId)
        {
            List<ParticipantGamificationPoint> participantPoints = null;
            // Loads the rows of every event and narrows them to this event in memory.
            participantPoints = SQLClient.getInstance().GetParticipantAllEventPoints();
            if (participantPoints != null)
                participantPoints = participantPoints.Where(x => x.SynchedWithServer == false && x.EventId == eventId).ToList();

            if (participantPoints == null || participantPoints.Count == 0)
                return;

            foreach (var eventPoint in participantPoints)
            {
                var gamificationRule = new PostGamificationRule(Convert.ToString(eventPoint.RuleId), eventPoint.ItemId);
                var result = await APIClient.getInstance().SubmitGamificaitonRule(auth, gamificationRule);
                if (result)
                {
                    eventPoint.SynchedWithServer = true;
                    SQLClient.getInstance().UpdateParticipantEventPoints(eventPoint);
                }
            }
        }

        /// <summary>
        /// Blocks on the async storage calls with .Result. The stored string is a level k, and a
        /// threshold counts as reached when the synced total is at least k times
        /// Utils.PointsMessageThreshold. With a threshold of 50, a stored "1" and a total of 120:
        /// 120 &gt;= 50, so the method stores 120/50+1 = "3" and returns true, and the next target
        /// becomes 150.
        /// </summary>
        public bool IsAThresHoldAchieved(int EventId)
        {
            int currentThresHold = 1;
            var appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            var eventId = Convert.ToString(EventId);
            string total = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedEventString(appId, eventId, AndroidSecureStorage.CurrentPointsCount)).Result;
            // A missing or empty stored value counts as level 1, so the first message needs one
            // full threshold. A non-numeric value makes Convert.ToInt32 throw.
            total = !string.IsNullOrEmpty(total) ? total : "1";
            
            currentThresHold = Convert.ToInt32(total);

            int totalPoints = GetMyTotalPointsForEvent(EventId);

            if (totalPoints >= (currentThresHold * Utils.PointsMessageThreshold))
            {
                // Integer division skips any levels already passed, so the next target is the
                // first multiple of the threshold above the current total.
                string newTotalPoints = Convert.ToString((totalPoints / Utils.PointsMessageThreshold) + 1);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, eventId, AndroidSecureStorage.CurrentPointsCount), newTotalPoints);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Sums the Points of synced rows for this rule in the event, or returns 0 when there are
        /// none.
        /// </summary>
        public int GetMyRulePoints(int ruleId, int eventId)
        {
            int total = 0;
            List<ParticipantGamificationPoint> participantPoints = null;
            participantPoints = SQLClient.getInstance().GetParticipantEventPoints(eventId);
            if (participantPoints != null && participantPoints.Count > 0)
            {
                participantPoints = participantPoints.Where(x => x.SynchedWithServer == true).ToList();
                if (participantPoints.Count > 0)
                {
                    var rulePoints = participantPoints.Where(x => x.RuleId == ruleId).ToList();
                    if (rulePoints != null && rulePoints.Count > 0)
                    {
                        total = rulePoints.Sum(x => x.Points);
                    }
                }
            }
            return total;
        }
        
        /// <summary>
        /// Counts only synced rows, so points still waiting to be posted are left out. Returns 0
        /// when no rows are loaded.
        /// </summary>
        public int GetMyTotalPointsForEvent(int eventId)
        {
            List<ParticipantGamificationPoint> participantPoints = null;
            participantPoints = SQLClient.getInstance().GetParticipantEventPoints(eventId);
            if (participantPoints != null)
                participantPoints = participantPoints.Where(x => x.SynchedWithServer == true).ToList();
            if (participantPoints == null)
                return 0; 

            return participantPoints.Sum(x => x.Points);
        }
        /// <summary>
        /// The highest Points among the event's leaderboard entries, or 0 for a null or empty list.
        /// Max would throw on an empty list.
        /// </summary>
        public int GetTopScoreForEvent(int eventId)
        {
            int score = 0;
            var leaderboardParticipants = SQLClient.getInstance().GetLeaderboardParticipants(eventId);
            if (leaderboardParticipants != null && leaderboardParticipants.Count > 0)
            {
                score = leaderboardParticipants.Max(x => x.Points);
            }
            return score;
        }


        /// <summary>
        /// Asks the API client to refresh the rules and the leaderboard, and ignores what those
        /// calls return. When the synced total is zero, the stored threshold level is set back to
        /// "1", so IsAThresHoldAchieved starts again from the first threshold.
        /// </summary>
        public void UpdateOnGamificationChanged(string auth, int eventId)
        {
            APIClient.getInstance().GetAllGamificationRulesForEvent(auth, eventId);
            APIClient.getInstance().GetEventLeaderBoard(auth, eventId);
            if (GetMyTotalPointsForEvent(eventId) == 0)
            {
                var appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                var eventIdStr = Convert.ToString(eventId);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(appId, eventIdStr, AndroidSecureStorage.CurrentPointsCount), "1");
            }
        }

    }
}
