namespace RenleDex.Forms.Interfaces
{
    public interface IAnalyticsClient
    {
        void TrackActivityFeedLoading(string auth, int eventId);
        void TrackOpeningPost(string auth, int eventId, string postId);
    }
}
