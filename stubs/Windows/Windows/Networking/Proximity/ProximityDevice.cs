// Stand-in for the phone's Windows.Networking.Proximity.ProximityDevice (Windows Runtime): the NFC radio.
// There is none here, so GetDefault answers null as the phone does without one.
using System;
using System.Collections.Generic;
using Windows.Storage.Streams;

namespace Windows.Networking.Proximity
{
    public sealed class ProximityDevice
    {
        private readonly Dictionary<long, string> publications = new Dictionary<long, string>();
        private readonly Dictionary<long, MessageReceivedHandler> subscriptions = new Dictionary<long, MessageReceivedHandler>();
        private long nextId = 1;

        private ProximityDevice()
        {
        }

        public static ProximityDevice GetDefault()
        {
            return null;
        }

        public event DeviceArrivedEventHandler DeviceArrived;
        public event DeviceDepartedEventHandler DeviceDeparted;

        public long PublishBinaryMessage(string messageType, IBuffer message, MessageTransmittedHandler messageTransmittedHandler)
        {
            lock (publications)
            {
                long id = nextId++;
                publications[id] = messageType;
                return id;
            }
        }

        public long PublishUriMessage(Uri message, MessageTransmittedHandler messageTransmittedHandler)
        {
            lock (publications)
            {
                long id = nextId++;
                publications[id] = "WindowsUri";
                return id;
            }
        }

        public void StopPublishingMessage(long messageId)
        {
            lock (publications) publications.Remove(messageId);
        }

        public long SubscribeForMessage(string messageType, MessageReceivedHandler messageReceivedHandler)
        {
            lock (publications)
            {
                long id = nextId++;
                subscriptions[id] = messageReceivedHandler;
                return id;
            }
        }

        public void StopSubscribingForMessage(long subscriptionId)
        {
            lock (publications) subscriptions.Remove(subscriptionId);
        }
    }
}
