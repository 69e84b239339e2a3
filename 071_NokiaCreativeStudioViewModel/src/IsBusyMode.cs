/*
 * Declares three named busy-mode values; Default is the zero value.
 */
namespace Nokia.CreativeStudio.ViewModel
{
    public enum IsBusyMode
    {
        Default,
        BusyUntilFirstFrameReady,
        BusyUntilProsessingReady
    }
}
