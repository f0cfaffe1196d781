using System;
using EventApp.Models;

namespace EventApp.Core.HelperClasses
{
    public static class VirtualMeetingStatusHelper
    {
        // Where a virtual meeting stands at the server's current time (all times UTC).
        public static VirtualMeetingItemStatus GetVirtualMeetingItemStatus(DateTime? startUtc, DateTime currentUtc, DateTime? endUtc)
        {
            if (startUtc == null)
                return VirtualMeetingItemStatus.None;
            if (currentUtc < startUtc.Value)
                return VirtualMeetingItemStatus.NotStartedYet;
            if (endUtc != null && currentUtc > endUtc.Value)
                return VirtualMeetingItemStatus.Ended;

            return VirtualMeetingItemStatus.Started;
        }
    }
}
