// Replacement for the outside MediaParsers library's Channel: the channel mode a frame header names.
namespace MediaParsers
{
    public enum Channel
    {
        Stereo,
        JointStereo,
        DualChannel,
        SingleChannel,
        Mono
    }
}
