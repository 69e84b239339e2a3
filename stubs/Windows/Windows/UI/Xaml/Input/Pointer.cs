// Stand-in for the phone's Windows.UI.Xaml.Input.Pointer (Windows Runtime XAML): one finger, pen or mouse.
using Windows.Devices.Input;

namespace Windows.UI.Xaml.Input
{
    public sealed class Pointer
    {
        public Pointer(uint pointerId, PointerDeviceType pointerDeviceType, bool isInContact)
        {
            PointerId = pointerId;
            PointerDeviceType = pointerDeviceType;
            IsInContact = isInContact;
        }

        public uint PointerId { get; private set; }
        public PointerDeviceType PointerDeviceType { get; private set; }
        public bool IsInContact { get; private set; }
    }
}
