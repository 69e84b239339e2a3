/*
 * Two orientations; Portrait, value 0, is what unset orientation fields hold.
 */
namespace FenreVo.Util
{
    internal enum ScreenOrientation : int
    {
        Portrait,
        Landscape
    }
}
