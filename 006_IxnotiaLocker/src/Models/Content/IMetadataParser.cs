/*
 * Generic contract converting a MetadataItem to TValue and a TValue back to a string.
 */
namespace Ixnotia.Locker.Models.Content
{
    public interface IMetadataParser<TValue>
    {
        TValue Parse(MetadataItem item);
        string Stringify(TValue value);
    }
}
