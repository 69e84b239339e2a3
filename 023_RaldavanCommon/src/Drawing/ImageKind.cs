/*
 * Tells a full-size photo apart from its smaller thumbnail image.
 */
namespace Raldavan.Common.Drawing
{
    public enum ImageKind
    {
        Photo,
        Thumbnail,
    }
}
