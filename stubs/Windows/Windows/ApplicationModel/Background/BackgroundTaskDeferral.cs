// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskDeferral (Windows Runtime): the task tells that its work has ended.
using System;

namespace Windows.ApplicationModel.Background
{
    public sealed class BackgroundTaskDeferral
    {
        private readonly Action _completed;

        internal BackgroundTaskDeferral(Action completed)
        {
            _completed = completed;
        }

        public void Complete()
        {
            _completed();
        }
    }
}
