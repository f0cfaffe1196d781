namespace RenleDex.Forms.Interfaces
{
    public interface IGamification
    {
        bool GetIfGamificationEnabled(int GlobleEventId);
        void SavePointsToDB(int ruleId, int eventId, string itemId, bool syncWithServer = true, int multiplierCount = 1);
        bool IsAThresHoldAchieved(int EventId);
    }
}
