// Replaces the phone toolkit's Microsoft.Phone.Controls.ITransition: a transition that can be begun and stopped.
using System;

namespace Microsoft.Phone.Controls
{
    public interface ITransition
    {
        event EventHandler Completed;

        void Begin();

        void Stop();
    }
}
