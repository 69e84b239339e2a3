/*
 * Media kinds: Photo, Video, or Unknown for anything else.
 */
namespace Ixnotia.Locker.Models
{
    public enum MediaTypes
    {
        Photo,
        Video,
        Unknown
    }
}
