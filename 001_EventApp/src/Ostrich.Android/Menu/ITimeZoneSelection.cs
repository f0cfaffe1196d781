/*
 * Declares two callbacks, one for the event time zone and one for the local time zone.
 */
namespace EventApp
{
    public interface ITimeZoneSelection
    {
        void onSelectedEventTimeZone();

        void onSelectedLocalTimeZone();
    }
}
