// Stand-in for the phone's Windows.UI.Input.PointerPointProperties (Windows Runtime).
namespace Windows.UI.Input
{
    public sealed class PointerPointProperties
    {
        public bool IsLeftButtonPressed { get; set; }
    }
}
