// Stands in for the native GlancePinBoardRunTime.RegistryChangedEventHandler: raised when a value under an observed key changes.
namespace GlancePinBoardRunTime
{
    public delegate void RegistryChangedEventHandler(object sender, object args);
}
