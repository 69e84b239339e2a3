using System;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    ///  Represents methods for parsing and stingify metadata to given type that represents single metadata vale
    /// </summary>
    /// <typeparam name="TMetadataValue">Type to paese metadata to</typeparam>
    public abstract class CustomMetadataParser<TMetadataValue> : IMetadataParser<TMetadataValue>
    {
        /// <summary>
        /// Parses item to given type
        /// </summary>
        /// <param name="item">Metadata to parse</param>
        /// <returns>Metadata value</returns>
        public abstract TMetadataValue Parse(MetadataItem item);

        /// <summary>
        /// Stingify given value to its string representation 
        /// </summary>
        /// <param name="value">Value to stingify</param>
        /// <returns>String value</returns>
        public abstract string Stringify(TMetadataValue value);
    }
}
