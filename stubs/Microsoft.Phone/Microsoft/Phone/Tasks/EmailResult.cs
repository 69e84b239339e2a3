// Stands in for the phone's Microsoft.Phone.Tasks.EmailResult (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public class EmailResult : TaskEventArgs
    {
        public EmailResult()
        {
        }

        public EmailResult(TaskResult taskResult)
            : base(taskResult)
        {
        }

        public string Email { get; set; }

        public string DisplayName { get; set; }
    }
}
