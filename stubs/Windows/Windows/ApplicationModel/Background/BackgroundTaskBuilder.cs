// Stand-in for the phone's Windows.ApplicationModel.Background.BackgroundTaskBuilder (Windows Runtime).
using System;

namespace Windows.ApplicationModel.Background
{
    public sealed class BackgroundTaskBuilder
    {
        private IBackgroundTrigger _trigger;

        public string Name { get; set; }

        public string TaskEntryPoint { get; set; }

        public void SetTrigger(IBackgroundTrigger trigger)
        {
            _trigger = trigger;
        }

        public BackgroundTaskRegistration Register()
        {
            if (string.IsNullOrEmpty(Name) || _trigger == null)
            {
                throw new InvalidOperationException("A background task needs a name and a trigger.");
            }
            BackgroundTaskRegistration registration = new BackgroundTaskRegistration(Name, TaskEntryPoint, _trigger);
            BackgroundTaskRegistration.Add(registration);
            return registration;
        }
    }
}
