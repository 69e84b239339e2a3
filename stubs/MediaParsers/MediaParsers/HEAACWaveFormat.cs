// Replacement for the outside MediaParsers library's HEAACWaveFormat: the HE-AAC wave format a source can expose (no member is called).
namespace MediaParsers
{
    public class HEAACWaveFormat
    {
    }
}
