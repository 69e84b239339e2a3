// Stand-in for the phone's Windows.ApplicationModel.Background.IBackgroundTaskRegistration (Windows Runtime).
using System;

namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTaskRegistration
    {
        Guid TaskId { get; }
        string Name { get; }
        void Unregister(bool cancelTask);
    }
}
