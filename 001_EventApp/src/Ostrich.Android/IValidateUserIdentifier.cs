/*
 * Declares a single check that reports whether a user id string is valid.
 */
namespace EventApp.RateTheApp
{
    public interface IValidateUserIdentifier
    {
        bool IsUserIdValid(string userId);
    }
}
