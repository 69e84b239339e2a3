using System;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The item that the control shows now: its index in the list and its source's URI.
    /// </summary>
    public sealed class IndexChangedEventArgs : EventArgs
    {
        public IndexChangedEventArgs(int index, string uri)
        {
            Index = index;
            Uri = uri;
        }

        public int Index { get; private set; }
        public string Uri { get; private set; }
    }
}
