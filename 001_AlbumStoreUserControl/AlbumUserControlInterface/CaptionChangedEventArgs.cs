using System;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The user edited the shown item's caption.
    /// </summary>
    public sealed class CaptionChangedEventArgs : EventArgs
    {
    }
}
