/*
 * Pairs a width and a height; as a struct it copies by value and both fields default to zero.
 */
namespace FenreVo.Model.Library
{
    public struct BackgroundStretchCap
    {
        public int width;
        public int height;
    }
}
