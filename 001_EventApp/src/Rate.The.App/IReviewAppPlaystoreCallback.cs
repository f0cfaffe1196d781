/*
 * Declares a callback for a Play Store review response that returns a bool.
 */
namespace EventApp.RateTheApp
{
    public interface IReviewAppPlaystoreCallback
    {
        bool OnReviewAppPlaystoreResponse();
    }
}
