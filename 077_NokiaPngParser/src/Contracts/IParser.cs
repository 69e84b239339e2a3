/*
 * Contract for turning an image stream into metadata under a chosen parsing mode.
 */
using System.IO;

namespace Nokia.PngParser.Contracts
{
    public interface IParser
    {
        IMetadata Parse(Stream imageStream, ParsingMode mode);
    }
}
