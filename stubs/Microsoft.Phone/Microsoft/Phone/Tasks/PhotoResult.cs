// Stands in for the phone's Microsoft.Phone.Tasks.PhotoResult (Microsoft.Phone.dll).
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult()
        {
        }

        public PhotoResult(TaskResult taskResult)
            : base(taskResult)
        {
        }

        public Stream ChosenPhoto { get; set; }

        public string OriginalFileName { get; set; }
    }
}
