// Stand-in for the phone's Windows.Networking.Proximity.ProximityDevice (Windows Runtime): the NFC radio.
// There is none here, so GetDefault answers null as the phone does without one, unless PHONE_NFC=on: then it
// gives a device whose publications are recorded (WindowsRecords, "nfc") and whose subscriptions get the
// messages that a nearby phone sends (PhoneHostRuntime.NfcPeer); nothing is transmitted.
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneHostRuntime;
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

        private static readonly ProximityDevice radio = new ProximityDevice();
        private readonly Dictionary<long, string> subscribedTypes = new Dictionary<long, string>();

        public static ProximityDevice GetDefault()
        {
            return Environment.GetEnvironmentVariable("PHONE_NFC") == "on" ? radio : null;
        }

        /// <summary>Hands a message of a nearby phone to the subscriptions of its type ("NDEF" takes every NDEF:... type).</summary>
        internal static void Receive(string messageType, IBuffer data)
        {
            KeyValuePair<long, MessageReceivedHandler>[] matching;
            lock (radio.publications)
            {
                matching = radio.subscriptions.Where(s => messageType == radio.subscribedTypes[s.Key] || messageType.StartsWith(radio.subscribedTypes[s.Key] + ":")).ToArray();
            }
            foreach (KeyValuePair<long, MessageReceivedHandler> subscription in matching)
            {
                subscription.Value(radio, new ProximityMessage(messageType, subscription.Key, data));
            }
        }

        public event DeviceArrivedEventHandler DeviceArrived;
        public event DeviceDepartedEventHandler DeviceDeparted;

        public long PublishBinaryMessage(string messageType, IBuffer message, MessageTransmittedHandler messageTransmittedHandler)
        {
            lock (publications)
            {
                long id = nextId++;
                publications[id] = messageType;
                WindowsRecords.Add("nfc", "Publish " + messageType + " " + message.Length + " bytes");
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
                subscribedTypes[id] = messageType;
                return id;
            }
        }

        public void StopSubscribingForMessage(long subscriptionId)
        {
            lock (publications) subscriptions.Remove(subscriptionId);
        }
    }
}
