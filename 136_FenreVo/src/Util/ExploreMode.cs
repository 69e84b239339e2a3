/*
 * Byte-backed explore sub-views with explicit values 0–2, stored in ScreenState.ExploreMode.
 */
namespace FenreVo.Util
{
    internal enum ExploreMode : byte
    {
       LandingView = 0,
       CategoryView = 1,
       ExcerptView = 2
    }
}
