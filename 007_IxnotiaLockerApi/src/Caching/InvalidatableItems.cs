using System;
using System.Linq;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Caching
{
    /// <summary>
    /// Cache keys: a cached reply is filed under the kind of list its URI reads, so clearing that
    /// kind removes it.
    /// </summary>
    public static class InvalidatableItems
    {
        public static string GetCacheKey(ItemType type)
        {
            return type.ToString();
        }

        /// <summary>
        /// service/content/1/folders is MemberFolders, a folder's contents and files MemberFiles,
        /// albums Videos, an album's contents and media Media, playlists Playlist, tracks and a
        /// playlist's contents Music, the account Account; anything else None.
        /// </summary>
        public static string GetCacheKey(Uri uri)
        {
            var segments = uri.AbsolutePath.Trim('/').Split('/');
            var list = segments.LastOrDefault(s => s.Length > 0 && !char.IsDigit(s[0]));
            var inContainer = char.IsDigit(segments.Last().FirstOrDefault());
            switch (list)
            {
                case "folders": return GetCacheKey(inContainer ? ItemType.MemberFiles : ItemType.MemberFolders);
                case "files": return GetCacheKey(ItemType.MemberFiles);
                case "albums": return GetCacheKey(inContainer ? ItemType.Media : ItemType.Videos);
                case "media": return GetCacheKey(ItemType.Media);
                case "playlists": return GetCacheKey(inContainer ? ItemType.Music : ItemType.Playlist);
                case "tracks": return GetCacheKey(ItemType.Music);
                case "account": return GetCacheKey(ItemType.Account);
                default: return GetCacheKey(ItemType.None);
            }
        }
    }
}
