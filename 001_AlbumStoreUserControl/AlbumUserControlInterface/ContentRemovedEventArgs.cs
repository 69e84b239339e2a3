using System;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The URI of the item that was removed from the list.
    /// </summary>
    public sealed class ContentRemovedEventArgs : EventArgs
    {
        public ContentRemovedEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; private set; }
    }
}
