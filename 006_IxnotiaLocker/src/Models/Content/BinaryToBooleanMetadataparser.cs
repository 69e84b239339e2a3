namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// Metadata flags sent as "1" and "0": "1" (or "true") is true, anything else false.
    /// </summary>
    public class BinaryToBooleanMetadataparser : CustomMetadataParser<bool>
    {
        public override bool Parse(MetadataItem item)
        {
            var value = item == null || item.Value == null ? string.Empty : item.Value.Trim();
            return value == "1" || value.ToLowerInvariant() == "true";
        }

        public override string Stringify(bool value)
        {
            return value ? "1" : "0";
        }
    }
}
