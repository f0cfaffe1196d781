/*
 * Keeps per-event user state in the local SQL store through SQLClient and returns neutral defaults
 * when nothing is stored. Full state reads and writes go through StateManagerHelper. The GUID,
 * last-modified text and polling interval live in the event's UserStateStore row.
 */
using UserStateManagement.Standard;
using UserStateManagement.Standard.Interfaces;
using UserStateManagement.Standard.Model;
using System.Threading.Tasks;
using System;
using EventApp.Core.Model;

namespace EventApp.Core.HelperClasses.UserStateAPI
{
	public class UserStateLocalDB : IUserStateLocalDb
	{
        /// <summary>
        /// Returns an empty string when the event has no stored row.
        /// </summary>
        public async Task<string> GetLastModifiedDate(int eventId)
        {
            var s = await SQLClient.getInstance().getUserStateStore(eventId);
            return s != null ? s.LastModified : string.Empty;
        }

        /// <summary>
        /// A result of 0 means no row exists for the event.
        /// </summary>
        public async Task<int> GetPollingTimeInterval(int eventId)
		{
            var s = await SQLClient.getInstance().getUserStateStore(eventId);
            return s != null ? s.StatePollingIntervalInSeconds : 0;
		}

		/// <summary>
		/// Any read failure is reported as null, the same as having no stored state.
		/// </summary>
		public async Task<EventUserStateActivityExtension> ReadUserStateFromDB(int eventId)
		{
            try
            {
                return await StateManagerHelper.GetEventUserStateFromDB(eventId);
            }
            catch (Exception)
            {
                return null;
            }
		}

		/// <summary>
		/// Updates the existing row, or creates one with only the GUID and event id set, then saves
		/// it.
		/// </summary>
		public async Task UpdateUserStateGuid(string guid, int eventId)
		{
			var userStateStore = await SQLClient.getInstance().getUserStateStore(eventId);
			if (userStateStore != null)
			{
				userStateStore.StateGuid = guid;
                userStateStore.eventid = eventId;
			}
			else
			{
				userStateStore = new UserStateStore();
				userStateStore.StateGuid = guid;
                userStateStore.eventid = eventId;
			}

			SQLClient.getInstance().SetUserStateStore(userStateStore);
		}

		/// <summary>
		/// A response without a state object leaves the stored state untouched.
		/// </summary>
		public async Task WriteUserStateToDB(EventUserStateResponse eventUserStateResponse, int eventId)
		{
			if (eventUserStateResponse.EventUserStateObject != null)
			{
				await StateManagerHelper.SyncStateToDB(eventUserStateResponse, eventId);
			}
		}
    }
}
