/*
 * Lists the image encodings that image code in this library can name.
 */
namespace Raldavan.Common.Drawing
{
    public enum ImageFormat
    {
        Jpeg,
        Png,
        Gif,
        Bmp,
        Tiff,
        MemoryBmp,
        Icon,        
    }
}
