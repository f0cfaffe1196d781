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
        public async Task<string> GetLastModifiedDate(int eventId)
        {
            var s = await SQLClient.getInstance().getUserStateStore(eventId);
            return s != null ? s.LastModified : string.Empty;
        }

        public async Task<int> GetPollingTimeInterval(int eventId)
		{
            var s = await SQLClient.getInstance().getUserStateStore(eventId);
            return s != null ? s.StatePollingIntervalInSeconds : 0;
		}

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

		public async Task UpdateUserStateGuid(string guid, int eventId)
		{
			var storedGuid = await SQLClient.getInstance().getUserStateStore(eventId);
			if (storedGuid != null)
			{
				storedGuid.StateGuid = guid;
                storedGuid.eventid = eventId;
			}
			else
			{
				storedGuid = new UserStateStore();
				storedGuid.StateGuid = guid;
                storedGuid.eventid = eventId;
			}

			SQLClient.getInstance().SetUserStateStore(storedGuid);
		}

		public async Task WriteUserStateToDB(EventUserStateResponse eventUserStateResponse, int eventId)
		{
			if (eventUserStateResponse.EventUserStateObject != null)
			{
				await StateManagerHelper.SyncStateToDB(eventUserStateResponse, eventId);
			}
		}
    }
}
