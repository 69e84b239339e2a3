// Stands in for the phone's Microsoft.Phone.Tasks.CameraCaptureTask (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public sealed class CameraCaptureTask : ChooserBase<PhotoResult>
    {
    }
}
