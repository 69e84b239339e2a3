/*
 * Two recording states; RECORDING is zero, so it is the default value.
 */
namespace Telnezo.ViewModels
{
    public enum RecordState
    {
        RECORDING,
        STOPPED
    }
}
