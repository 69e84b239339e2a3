// Stands in for the phone's System.Windows.Navigation.JournalEntryRemovedEventArgs (Silverlight).
using System;

namespace System.Windows.Navigation
{
    public sealed class JournalEntryRemovedEventArgs : EventArgs
    {
        internal JournalEntryRemovedEventArgs(JournalEntry entry)
        {
            Entry = entry;
        }

        public JournalEntry Entry { get; private set; }
    }
}
