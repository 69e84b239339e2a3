using System;

namespace Ixnotia.Locker.InvalidatableItems
{
    /// <summary>
    /// The kinds of cached lists an operation can make stale; an operation names those it changes,
    /// and each is cleared from the response cache when the operation succeeds.
    /// </summary>
    [Flags]
    public enum ItemType
    {
        None = 0,
        Account = 1,
        Folders = 2,
        MemberFolders = 4,
        MemberFiles = 8,
        Media = 16,
        MemberVideoFiles = 32,
        Videos = 64,
        Music = 128,
        Playlist = 256,
        MemberPlaylists = 512,
    }
}
