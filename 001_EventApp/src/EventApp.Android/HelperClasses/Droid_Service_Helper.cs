using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using EventApp;
using Android.App;
using Plugin.CurrentActivity;
using Android.Content;
using RenleDex.Forms.Interfaces;

namespace EventApp.HelperClasses
{
    ///<summary>
    /// Starts the android chat service when it is not running
    ///</summary>
    class DroidServiceHelper : IServiceHelper
    {
		/// <summary>
		/// Starts the chat service.
		/// </summary>
		public void StartChatService()
		{
			var services = GetRunningServices();

			// If service is not running, start it!
			if (services.Count() == 0 || !services.Contains(true))
			{
				Intent intent = new Intent(Android.App.Application.Context, typeof(ChatHelperDroid));
				ChatHelperDroid.enqueueWork(Android.App.Application.Context, intent);
			}
		}

		/// <summary>
		/// Determines if service is running.
		/// </summary>
		/// <returns>If service is running</returns>
		private IEnumerable<bool> GetRunningServices()
		{
			return ((ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService)).
			   GetRunningServices(int.MaxValue).
			   Select(service => service.Service.ClassName.ToString().Contains(nameof(ChatHelperDroid)));
		}
	}
}
