using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace EventApp.HelperClasses
{
	/// <summary>
	/// An IBinder for chat helper service.
	/// </summary>
	class ChatHelperBinder : Binder
	{
		/// <summary>
		/// Gets the chat helper service.
		/// </summary>
		public ChatHelperDroid Service
		{
			get; private set;
		}

		/// <summary>
		/// Initializes a new instance of the ChatHelperBinder class.
		/// </summary>
		/// <param name="service">Chat helper service.</param>
		public ChatHelperBinder(ChatHelperDroid service)
		{
			Service = service;
		}
	}
}
