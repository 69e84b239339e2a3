using System;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    ///  Represents methods for parsing and stingify string value to given type
    /// </summary>
    /// <typeparam name="TValue">Type to parse metadata property to</typeparam>
    public class DefaultMetadataParser<TValue> : IMetadataParser<TValue>
    {

        /// <summary>
        /// Conversion follows the current culture's number format. A value that cannot be converted
        /// throws.
        /// </summary>
        public TValue Parse(MetadataItem md)
        {
            return (TValue)Convert.ChangeType(md.Value, typeof(TValue));
        }

        public string Stringify(TValue value)
        {
            return value.ToString();
        }
    }
}
