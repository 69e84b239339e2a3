// Replaces the phone toolkit's transitions' storyboards: nothing is animated here, so a transition completes as soon as it begins.
using System;

namespace Microsoft.Phone.Controls
{
    internal sealed class ImmediateTransition : ITransition
    {
        private bool running;

        public event EventHandler Completed;

        public void Begin()
        {
            running = true;
            EventHandler handler = Completed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            running = false;
        }

        public void Stop()
        {
            running = false;
        }

        internal bool IsRunning { get { return running; } }
    }
}
