/*
 * Declares a hook for a positive user response that answers with a bool.
 */
namespace EventApp.RateTheApp
{
    public interface IPositiveResponseInterceptCallback
    {
        bool OnPositiveUserResponse();
    }
}
