/*
 * Exposes a WinRT ProximityDevice's NDEF message exchange and device arrivals as Rx observables.
 * Publishing converts an NdefMessage to a byte buffer and passes it, with its message type, to a
 * lower-level PublishMessage overload. Subscribing listens on the "NDEF" type and parses each
 * received buffer back into an NdefMessage. The custom message and record variants apply a
 * caller's factory to that parsed stream.
 */
namespace ApplicationFramework.Ndef
{
    #region Using Directives

    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.WinRT.Utilities.Core.Proximity;
    using Windows.Networking.Proximity;

    #endregion

    public static class ProximityDeviceExtensions
    {
        #region Methods

        public static IObservable<Unit> PublishMessage(this ProximityDevice device, string messageType, NdefMessage message, IScheduler startPublishingScheduler)
        {
            // Serialization sits inside a factory lambda, so the byte conversion runs whenever the
            // underlying overload invokes it, not at this call.
            return device.PublishMessage(
                () =>
                new velneNex.Umbrella.WinRT.Utilities.Core.Proximity.ProximityDeviceExtensions.NdefMessageData(

                    message.ToByteArray().AsBuffer(),
                    messageType), startPublishingScheduler);
        }

        public static IObservable<NdefMessage> SubscribeForNdefMessage(this ProximityDevice device, IScheduler startSubscriptionScheduler)
        {
            // The two-argument call resolves to the library overload, not this method; each
            // received buffer is copied to an array before parsing.
            return device.SubscribeForNdefMessage(startSubscriptionScheduler, "NDEF")
                .Select(msgData => NdefMessage.FromByteArray(msgData.Buffer.ToArray()));
        }

        public static IObservable<T> SubscribeForCustomMessage<T>(this ProximityDevice device, IScheduler startSubscriptionScheduler, Func<NdefMessage, T> factory)
            where T : class
        {
            // This calls the single-scheduler overload above, so parsing happens before the
            // factory runs.
            return device.SubscribeForNdefMessage(startSubscriptionScheduler).Select(factory).Trim();
        }

        public static IObservable<T> SubscribeForCustomRecord<T>(this ProximityDevice device, IScheduler startSubscriptionScheduler, Func<NdefRecord, T> factory)
            where T : NdefRecord
        {
            // Single() throws unless the message holds exactly one record; inside Select that
            // surfaces as OnError and ends the sequence.
            return SubscribeForCustomMessage<T>(device, startSubscriptionScheduler, msg => factory(msg.Single()));
        }

        /// <summary>
        /// Retrieves an <see cref="IObservable{T}"/> that publishes every time a device arrives.
        /// </summary>
        /// <param name="device">The <see cref="ProximityDevice"/> to listen to.</param>
        /// <returns>An <see cref="IObservable{T}"/> that publishes every time a device arrives.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("velnenex.Usage", "NV0001:SpecifySchedulerWhenAvailable", Justification = "Code Analysis is wrong here")]
        public static IObservable<ProximityDevice> ListenDevicesArrived(this ProximityDevice device)
        {
            // FromEvent attaches a handler per subscription and detaches it on dispose, emitting
            // the device passed to each DeviceArrived call.
            return Observable.FromEvent<DeviceArrivedEventHandler, ProximityDevice>(
                h => device.DeviceArrived += h,
                h => device.DeviceArrived -= h);
        }

        #endregion
    }
}
