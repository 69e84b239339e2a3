// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskCompletedEventArgs (Windows Runtime).
using System;

namespace Windows.ApplicationModel.Background
{
    public sealed class BackgroundTaskCompletedEventArgs
    {
        internal BackgroundTaskCompletedEventArgs(Guid instanceId)
        {
            InstanceId = instanceId;
        }

        public Guid InstanceId { get; private set; }
    }
}
