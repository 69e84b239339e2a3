// Stands in for the phone's Microsoft.Phone.Tasks.TaskResult (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }
}
