/*
 * Numeric codes for virtual meeting platforms and stream kinds, numbered 1 through 11, with Others
 * at 7 rather than last.
 */
using EventApp.Core.HelperClasses;
using EventApp.Core.VirtualTableModels;
using RenleDex.Forms.Models;

namespace EventApp.Models
{
    public enum VirtualMeetingType
    {
        MicrosoftTeams = 1,
        Zoom = 2,
        GoToMeeting = 3,
        GoToWebinar = 4,
        Youtube = 5,
        HLS = 6,
        Others = 7,
        Vimeo = 8,
        Vonage = 9,
        Mux = 10,
        RTMP = 11
    }
}
