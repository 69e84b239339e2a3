// Stands in for the phone's System.Windows.Navigation.JournalEntry (Silverlight): one entry of a frame's back stack.
using System;

namespace System.Windows.Navigation
{
    public sealed class JournalEntry : DependencyObject
    {
        internal JournalEntry(Uri source, object content)
        {
            Source = source;
            Content = content;
        }

        public Uri Source { get; set; }

        /// <summary>The page kept for this entry; going back shows it again.</summary>
        internal object Content { get; set; }
    }
}
