using System;
using System.Collections.Generic;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The view's state to keep, which SetContentAsync takes back as its saved state.
    /// </summary>
    public sealed class SaveStateEventArgs : EventArgs
    {
        public SaveStateEventArgs(IDictionary<string, string> state)
        {
            State = state;
        }

        public IDictionary<string, string> State { get; private set; }
    }
}
