namespace velneNex.Umbrella.Phone.Utilities.Push
{
	using System;
	using System.IO;
	using System.Net;

	/// <summary>
	///   Represents an Http reply from an external trigger given to the Push Notification Service
	/// </summary>
	public interface IRawNotification
	{
		/// <summary>
		///   Gets the body.
		/// </summary>
		Stream Body
		{
			// The raw body of the incoming push notification.
			get;
		}

		///<summary>
		///  Gets the headers.
		///</summary>
		WebHeaderCollection Headers
		{
			get;
		}
	}

	/// <summary>
	///   Service associated to the Microsoft Push Notification Service (mpns)
	///   Will register and un-register the Uris with the service
	/// </summary>
	public interface IPushRegistrar
	{
		/// <summary>
		///   Gets the set of uris on the operating system that are of type Tile Notification.
		///   It will return null if the set is empty or invalid.
		/// </summary>
		IAsyncValue<Uri[]> GetTileNotificationUris();

		/// <summary>
		/// Registers the device.
		/// </summary>
		/// <param name="u">
		///   The u. If null will register the default <see cref="ToastNotification.ResponseUri" />
		///   and <see cref="TileNotification.Uri" />.
		/// </param>
		IAsyncValue<System.Reactive.Unit> RegisterDevice( Uri u );

		/// <summary>
		/// Unregisters the device.
		/// </summary>
		/// <param name="u"> The u. </param>
		IAsyncValue<System.Reactive.Unit> UnregisterDevice( Uri u );

		/// <summary>
		/// Toast notifications (MPNS)
		/// </summary>
		bool SupportsToasts { get; }
        
        /// <summary>
        /// Update tiles (WNS)
        /// </summary>
		bool SupportsTiles { get; }
	}

	/// <summary>
	///   Handles the messages received from the PNS
	/// </summary>
	public interface IPushNotificationService
	{
		/// <summary>
		///   Detects the incoming requests before any visual handlers are called. Allows muting the visual
		///   services and custumized handling.
		/// </summary>
		IObservable<IRawNotification> ObserveRawNotifications();
	}
}
