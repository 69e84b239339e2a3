// Stands in for the phone's Microsoft.Phone.Tasks.TaskEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Tasks
{
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs()
        {
        }

        public TaskEventArgs(TaskResult taskResult)
        {
            TaskResult = taskResult;
        }

        public TaskResult TaskResult { get; set; }

        public Exception Error { get; set; }
    }
}
