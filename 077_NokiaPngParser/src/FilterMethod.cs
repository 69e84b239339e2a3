/*
 * ParseIHDR maps filter byte 0 to Adaptivet and any other byte to Unknown.
 */
namespace Nokia.PngParser
{
    public enum FilterMethod
    {
        Adaptivet,
        Unknown
    }
}
