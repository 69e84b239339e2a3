/*
 * ParseIHDR maps compression byte 0 to DeflateInflate and any other byte to Unknown.
 */
namespace Nokia.PngParser
{
    public enum CompressionMethod
    {
        DeflateInflate,
        Unknown
    }
}
