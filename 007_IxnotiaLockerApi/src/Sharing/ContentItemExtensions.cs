/*
 * Renders an item as one indented line, <type>id</type>, with the tag lowercased; a null id leaves
 * the element empty.
 */
namespace Ixnotia.Locker.Api.Sharing
{
    public static class ContentItemExtensions
    {
        public static string ToMediaNode(this IShareableItem item)
        {
            return string.Format("      <{1:}>{0}</{1}>\n", item.ContentId, item.ShareableItemType.ToString().ToLowerInvariant());
        }
    }
}
