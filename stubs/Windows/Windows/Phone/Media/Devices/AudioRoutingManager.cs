// Stand-in for the phone's Windows.Phone.Media.Devices.AudioRoutingManager (Windows Runtime): where the phone's
// audio goes. The default route; no accessory comes or goes here, so the change event is never raised.
using Windows.Foundation;

namespace Windows.Phone.Media.Devices
{
    public sealed class AudioRoutingManager
    {
        private static readonly AudioRoutingManager Default = new AudioRoutingManager();

        private AudioRoutingManager()
        {
        }

        public static AudioRoutingManager GetDefault()
        {
            return Default;
        }

        public AvailableAudioRoutingEndpoints AvailableAudioEndpoints
        {
            get { return AvailableAudioRoutingEndpoints.Earpiece | AvailableAudioRoutingEndpoints.Speakerphone; }
        }

        public event TypedEventHandler<AudioRoutingManager, object> AudioEndpointChanged
        {
            add { }
            remove { }
        }

        public AudioRoutingEndpoint GetAudioEndpoint()
        {
            return AudioRoutingEndpoint.Default;
        }
    }
}
