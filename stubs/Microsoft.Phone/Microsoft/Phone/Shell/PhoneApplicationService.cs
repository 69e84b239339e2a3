// Stands in for the phone's Microsoft.Phone.Shell.PhoneApplicationService (Microsoft.Phone.dll): the app's
// lifetime events, which the host raises through Launch, Deactivate, Activate and Close; State is a plain
// dictionary kept for the run.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            Current = this;
            StartupMode = StartupMode.Launch;
        }

        public static PhoneApplicationService Current { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<RunningInBackgroundEventArgs> RunningInBackground;

        public IDictionary<string, object> State
        {
            get { return state; }
        }

        public StartupMode StartupMode { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        // The host's entries, in the order the phone raises them.
        public void Launch()
        {
            StartupMode = StartupMode.Launch;
            EventHandler<LaunchingEventArgs> handler = Launching;
            if (handler != null)
            {
                handler(this, new LaunchingEventArgs());
            }
        }

        public void Deactivate(DeactivationReason reason)
        {
            EventHandler<DeactivatedEventArgs> handler = Deactivated;
            if (handler != null)
            {
                handler(this, new DeactivatedEventArgs(reason));
            }
        }

        public void GoToBackground()
        {
            EventHandler<RunningInBackgroundEventArgs> handler = RunningInBackground;
            if (handler != null)
            {
                handler(this, new RunningInBackgroundEventArgs());
            }
        }

        public void Activate(bool isApplicationInstancePreserved)
        {
            StartupMode = StartupMode.Activate;
            EventHandler<ActivatedEventArgs> handler = Activated;
            if (handler != null)
            {
                handler(this, new ActivatedEventArgs(isApplicationInstancePreserved));
            }
        }

        public void Close()
        {
            EventHandler<ClosingEventArgs> handler = Closing;
            if (handler != null)
            {
                handler(this, new ClosingEventArgs());
            }
        }
    }
}
