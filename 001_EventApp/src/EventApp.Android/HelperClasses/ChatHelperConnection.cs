using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace EventApp.HelperClasses
{
	/// <summary>
	/// This is a helper class that defines the helper methods the client can use to interact with the service by using the defined IBinder.
	/// </summary>
	class ChatHelperConnection : Java.Lang.Object, IServiceConnection
	{
		/// <summary>
		/// Gets the binder for the service.
		/// This can be different for each different service connection.
		/// </summary>
		public ChatHelperBinder Binder
		{
			get; private set;
		}

		/// <summary>
		/// Gets a boolean indicating if service helper is connected.
		/// </summary>
		public bool IsConnected
		{
			get; private set;
		}

		/// <summary>
		/// Initializes a new instance of the ChatHelperConnection class.
		/// </summary>
		public ChatHelperConnection()
		{
			Binder = null;
		}

		/// <summary>
		/// Called when the service is connected.
		/// </summary>
		/// <param name="name">Name of the service.</param>
		/// <param name="binder">The service binder.</param>
		public void OnServiceConnected(ComponentName name, IBinder binder)
		{
			Binder = binder as ChatHelperBinder;
			IsConnected = (Binder != null);
		}

		/// <summary>
		/// Called when the service is disconnected.
		/// </summary>
		/// <param name="name">Name of the service.</param>
		public void OnServiceDisconnected(ComponentName name)
		{
			IsConnected = false;
			Binder = null;
		}
	}
}
