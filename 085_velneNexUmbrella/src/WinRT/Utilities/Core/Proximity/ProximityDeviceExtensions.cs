using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Windows.Networking.Proximity;
using Windows.Storage.Streams;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.WinRT.Utilities.Core.Proximity
{
	/// <summary>
	/// Utilities for handling proximity message streams.
	/// </summary>
	public static class ProximityDeviceExtensions
	{
		/// <summary>
		/// Publishes a message per NDEF transfers through `ProximityDevice`.
		/// The message is not really published until you subscribe to the resulting observable.
		/// On each subscription, the `messageBuilder` is called to obtain a fresh `IBuffer` when the publication starts.
		/// The publication won't actually start immediately, but rather will happen asynchronously through `startPublishingScheduler`.
		/// The resulting observable will emit a single `Unit`, when a phone observes the message.
		/// 
		/// Disposing of the subscription will stop the publishing.
		/// </summary>
		/// <param name="device">The proximity device on which the message is published.</param>
		/// <param name="messageBuilder">The callback providing the `IBuffer` with a message content.</param>
		/// <param name="startPublishingScheduler">The scheduler to be used to execute the publishing.</param>
		/// <returns>An observable that emits a value when the message is actually transmitted.</returns>
		public static IObservable<Unit> PublishMessage(this ProximityDevice device, Func<INdefMessageData> messageBuilder, IScheduler startPublishingScheduler)
		{
			// Each subscription builds its own publication object, so nothing is sent until
			// someone subscribes, and each subscriber publishes separately.
			return Observable.Create<Unit>(observer => new MessageBufferPublicationSubscription(observer, device, messageBuilder, startPublishingScheduler));
		}

		/// <summary>
		/// Publishes a specified `Uri` as a message per NDEF transfer through `ProximityDevice`.
		/// The message is not really published until you subscribe to the resulting observable.
		/// The publication won't actually start immediately, but rather will happen asynchronously through `startPublishingScheduler`.
		/// The resulting observable will emit a single `Unit`, when a phone observes the message.
		/// This call simply wraps a throwing `ProximityDevice.PublishUriMessage` call.
		/// 
		/// Disposing of the subscription will stop the publishing.
		/// </summary>
		/// <param name="device">The proximity device on which the message is published.</param>
		/// <param name="uri">The URI to publish.</param>
		/// <param name="startPublishingScheduler">The scheduler to be used to execute the publishing.</param>
		/// <returns>An observable that emits a value when the message is actually transmitted.</returns>
		public static IObservable<Unit> PublishUriMessage(this ProximityDevice device, Uri uri, IScheduler startPublishingScheduler)
		{
			// Same lifetime as PublishMessage, but the device builds the message from the URI.
			return Observable.Create<Unit>(observer => new UriPublicationSubscription(observer, device, uri, startPublishingScheduler));
		}

		/// <summary>
		/// Subscribes for any incoming NDEF message through `ProximityDevice`.
		/// Any subsequent NDEF message will be emitted when observed by the device.
		/// The subscription won't actually start immediately, but rather will happen asynchronously through `startSubscriptionScheduler`.
		/// 
		/// The optional message type (typically "NDEF:some-domain/some-id") restricts messages to match this specific type. The default is "NDEF".
		/// 
		/// Disposing of the subscription will stop the notifications.
		/// Disposing of `ProximityDevice` would stop any subscription.
		/// </summary>
		/// <param name="device">The proximity device to consider.</param>
		/// <param name="startSubscriptionScheduler">The scheduler to be used to execute the subscription.</param>
		/// <param name="messageType">An optional message type (defaults to "NDEF").</param>
		/// <returns>An observable that emits a value when a message is actually received.</returns>
		public static IObservable<INdefMessageData> SubscribeForNdefMessage(this ProximityDevice device, IScheduler startSubscriptionScheduler, string messageType = null)
		{
			// Both null and empty fall back to "NDEF", which matches any NDEF message.
			if (string.IsNullOrEmpty(messageType))
			{
				messageType = "NDEF";
			}

			return Observable.Create<INdefMessageData>(observer => new SubscribeForCustomMessageSubscription(observer, device, startSubscriptionScheduler, messageType));
		}

		/// <summary>
		/// Dispose has two cases. Before the scheduled work runs, cancelling the schedule is
		/// enough. After it runs, the device publication must be stopped by its id.
		/// </summary>
		private class MessageBufferPublicationSubscription : IDisposable
		{
			private readonly object _gate = new object();
			private readonly ProximityDevice _device;

			private long? _messageId;
			private volatile IDisposable _scheduled;
			private readonly ILog _log;

			internal MessageBufferPublicationSubscription(IObserver<Unit> observer, ProximityDevice device, Func<INdefMessageData> messageBuilder, IScheduler startPublishingScheduler)
			{
				_log = this.Log();
				_device = device;
				// The schedule handle is stored only if the work has not run yet, and the work clears it
				// under the gate, so Dispose can tell which case applies.
				var scheduled = startPublishingScheduler.Schedule(() =>
				{
					// The builder runs outside the lock, so a slow builder does not block Dispose.
					var message = messageBuilder();
					lock (_gate)
					{
						// Clearing the handle and storing the id happen in one locked step, so
						// Dispose never sees a state where neither is set.
						_scheduled = null;
						_messageId = device.PublishBinaryMessage(message.MessageType, message.Buffer,
							(d, msgId) =>
							{
								// This callback can fire once per transmission, so the observer
								// may get more than one value and never gets OnCompleted.
								Log("NDEF message for publication #" + _messageId + ": MESSAGE SENT!");
								observer.OnNext();
							});
					}
					// This reads the id outside the lock, for logging only.
					Log("NDEF message publication #" + _messageId);
				});
				lock (_gate)
				{
					if (_messageId == null)
					{
						_scheduled = scheduled;
					}
				}
			}

			public void Dispose()
			{
				// The id may still be null here if the publication has not started.
				Log("NDEF stopping publication #" + _messageId);
				lock (_gate)
				{
					// If Dispose runs after the handle is cleared but before the lock is released,
					// the lock makes it wait and then it sees the id.
					if (_scheduled != null)
					{
						// If the schedule hasn't executed yet, we're pulling the plug.
						_scheduled.Dispose();
					}
					else if (_messageId != null)
					{
						// The schedule has executed, so we can cancel it.
						_device.StopPublishingMessage(_messageId.Value);
					}
				}
			}

			private void Log(string msg)
			{
				if (_log.IsDebugEnabled)
				{
					_log.Debug(msg);
				}
			}
		}

		/// <summary>
		/// Same two-case disposal as the binary publication, for URI messages.
		/// </summary>
		private class UriPublicationSubscription : IDisposable
		{
			private readonly object _gate = new object();
			private readonly ProximityDevice _device;

			private long? _messageId;
			private volatile IDisposable _scheduled;

			internal UriPublicationSubscription(IObserver<Unit> observer, ProximityDevice device, Uri uri, IScheduler startPublishingScheduler)
			{
				_device = device;
				var scheduled = startPublishingScheduler.Schedule(() =>
				{
					// Everything inside the lock mirrors the binary version, so a concurrent
					// Dispose sees either the pending schedule or the id.
					lock (_gate)
					{
						_scheduled = null;
						_messageId = device.PublishUriMessage(uri,
							(d, msgId) =>
							{
								observer.OnNext();
							});
					}
				});
				lock (_gate)
				{
					if (_messageId == null)
					{
						_scheduled = scheduled;
					}
				}
			}

			public void Dispose()
			{
				lock (_gate)
				{
					if (_scheduled != null)
					{
						// If the schedule hasn't executed yet, we're pulling the plug.
						_scheduled.Dispose();
					}
					else if (_messageId != null)
					{
						// The schedule has executed, so we can cancel it.
						_device.StopPublishingMessage(_messageId.Value);
					}
				}
			}
		}

		/// <summary>
		/// Holds a device message subscription. Dispose either cancels the pending schedule or
		/// unsubscribes by id.
		/// </summary>
		private class SubscribeForCustomMessageSubscription : IDisposable
		{
			private readonly object _gate = new object();
			private readonly ProximityDevice _device;

			private long? _subscriptionId;
			private volatile IDisposable _scheduled;

			internal SubscribeForCustomMessageSubscription(IObserver<INdefMessageData> observer, ProximityDevice device, IScheduler startPublishingScheduler, string messageType)
			{
				_device = device;
				var scheduled = startPublishingScheduler.Schedule(() =>
				{
					lock (_gate)
					{
						_scheduled = null;
						_subscriptionId = device.SubscribeForMessage(messageType, (d, msg) =>
						{
							// The received buffer and type are copied into a plain data object for
							// observers.
							observer.OnNext(new NdefMessageData(msg.Data, msg.MessageType));
						});
					}
				});
				lock (_gate)
				{
					if (_subscriptionId == null)
					{
						_scheduled = scheduled;
					}
				}
			}

			public void Dispose()
			{
				lock (_gate)
				{
					if (_scheduled != null)
					{
						// If the schedule hasn't executed yet, we're pulling the plug.
						_scheduled.Dispose();
					}
					else if (_subscriptionId != null)
					{
						// The schedule has executed, so we can cancel it.
						_device.StopSubscribingForMessage(_subscriptionId.Value);
					}
				}
			}
		}

		/// <summary>
		/// Immutable pair of payload and type, used for both received and published messages.
		/// </summary>
		public class NdefMessageData : INdefMessageData
		{
			public NdefMessageData(IBuffer buffer, string messageType)
			{
				MessageType = messageType;
				Buffer = buffer;
			}

			public IBuffer Buffer { get; private set; }

			public string MessageType { get; private set; }
		}
	}
}
