/*
 * Lifecycle states of a virtual meeting item, with None at zero as the default value.
 */
using EventApp.Core.HelperClasses;
using EventApp.Core.VirtualTableModels;
using RenleDex.Forms.Models;

namespace EventApp.Models
{
    public enum VirtualMeetingItemStatus
    {
        None = 0,
        NotStartedYet = 1,
        Started = 2,
        Ended = 3,
        Deleted = 4
    }
}
