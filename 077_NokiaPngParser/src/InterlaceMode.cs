/*
 * ParseIHDR maps interlace byte 0 to NoInterlace, 1 to Adam7 and others to Unknown.
 */
namespace Nokia.PngParser
{
    public enum InterlaceMode
    {
        NoInterlace,
        Adam7,
        Unknown
    }
}
