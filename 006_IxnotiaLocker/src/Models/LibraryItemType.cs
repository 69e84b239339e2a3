/*
 * Eight library item kinds: Photo, Video, Music, File, Album, Playlist, Folder, Group.
 */
namespace Ixnotia.Locker.Models
{
    public enum LibraryItemType
    {
        Photo,
        Video,
        Music,
        File,
        Album,
        Playlist,
        Folder,
        Group
    }
}
