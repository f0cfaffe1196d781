/*
 * Declares a hook for a negative user response that answers with a bool.
 */
namespace EventApp.RateTheApp
{
    public interface INegativeResponseInterceptCallback
    {
        bool OnNegativeUserResponse();
    }
}
