namespace RenleDex.Forms.Helpers
{
    /// <summary>
    /// The gamification rules a post earns points by (the ids of EventApp.Core.Model.GamificationRule).
    /// </summary>
    public enum GamificationConstants
    {
        PostText = 6,
        PostImage = 7
    }
}
