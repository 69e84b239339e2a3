/*
 * Selects whether a compression stream packs data or unpacks it.
 */
namespace Raldavan.Common.Serialization
{
    public enum CompressionMode
    {
	    Decompress,
	    Compress
    }
}
