/*
 * Three result codes with fixed values: success 0, fail 1, retry 2.
 */
namespace EventApp
{
    public enum Status
    {
        Success = 0,
        Fail = 1,
        Retry = 2
    }
}
