/*
 * Values equal the PNG color-type byte that ParseIHDR casts directly.
 */
namespace Nokia.PngParser
{
    public enum ColorMode
    {
        GrayScale=0,
        RGB=2,
        Palette = 3,
        GrayScaleAndAlpha = 4,
        RBGAndAlpha=6,
    }
}
