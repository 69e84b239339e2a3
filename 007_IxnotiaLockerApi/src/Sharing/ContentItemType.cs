/*
 * Kinds of shareable content. None is the implicit zero, so a default value means no type.
 */
namespace Ixnotia.Locker.Api.Sharing
{
    // ReSharper disable InconsistentNaming
    public enum ContentItemType
    {
        None,
        Media,
        Files,
        Albums,
        Folders,
    }
}
