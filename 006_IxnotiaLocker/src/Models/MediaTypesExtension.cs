/*
 * Picks a media kind from the MIME type: null media or an empty MIME type gives Unknown, text
 * containing "mp4" or "video" gives Video, and anything else gives Photo.
 */
using Ixnotia.Locker.Models.Content;


namespace Ixnotia.Locker.Models
{
    public static class MediaTypesExtension
    {
        public static MediaTypes GetMediaType(this Content.Media media)
        {
            if (media == null || string.IsNullOrEmpty(media.MimeType))
            {
                return MediaTypes.Unknown;
            }

            // Lowercasing first means "VIDEO/MP4" matches as well.
            var mimeType = media.MimeType.ToLowerInvariant();
            if (mimeType.Contains("mp4"))
            {
                return MediaTypes.Video;
            }
            if (mimeType.Contains("video"))
            {
                return MediaTypes.Video;
            }

            return MediaTypes.Photo;
        }
    }
}
