// Stands in for the native map, routing, guidance and voice engine Nokia.NMAA.
namespace Nokia.NMAA
{
    public enum DrivingDirection { Along, Against, Both }
}
