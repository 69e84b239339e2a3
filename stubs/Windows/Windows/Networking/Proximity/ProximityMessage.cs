// Stand-in for the phone's Windows.Networking.Proximity.ProximityMessage (Windows Runtime).
using System.Text;
using Windows.Storage.Streams;

namespace Windows.Networking.Proximity
{
    public sealed class ProximityMessage
    {
        internal ProximityMessage(string messageType, long subscriptionId, IBuffer data)
        {
            MessageType = messageType;
            SubscriptionId = subscriptionId;
            Data = data;
        }

        public string MessageType { get; private set; }
        public long SubscriptionId { get; private set; }
        public IBuffer Data { get; private set; }

        public string DataAsString
        {
            get { return Data == null ? null : Encoding.Unicode.GetString(global::System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.ToArray(Data)); }
        }
    }
}
