/*
 * Top-level app views; Library, value 0, is ScreenState.CurrentViewMode's initial value.
 */
namespace FenreVo.Util
{
    internal enum ViewMode : int
    {
        Library,
        Issue,
        Article,
        Mosaic,
        Video,
        Explore,
        Shop,
        Excerpt
    }

}
