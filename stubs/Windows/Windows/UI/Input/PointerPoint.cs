// Stand-in for the phone's Windows.UI.Input.PointerPoint (Windows Runtime): one sample of a pointer.
using Windows.Foundation;

namespace Windows.UI.Input
{
    public sealed class PointerPoint
    {
        public PointerPoint(uint pointerId, Point position, ulong timestamp, bool isInContact, PointerPointProperties properties)
        {
            PointerId = pointerId;
            Position = position;
            Timestamp = timestamp;
            IsInContact = isInContact;
            Properties = properties ?? new PointerPointProperties();
        }

        public uint PointerId { get; private set; }
        public Point Position { get; private set; }
        // Microseconds.
        public ulong Timestamp { get; private set; }
        public bool IsInContact { get; private set; }
        public PointerPointProperties Properties { get; private set; }
    }
}
