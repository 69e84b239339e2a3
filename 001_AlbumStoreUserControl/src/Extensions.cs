using AlbumStoreComp;
using Windows.Graphics.Display;

namespace AlbumUserControlInterface
{
    public static class Extensions
    {
        /// <summary>
        /// The display's orientation as the renderer takes it; a combination of orientations is taken as portrait.
        /// </summary>
        public static Orientation AlbumStoreCompOrientation(this DisplayOrientations displayOrientation)
        {
            switch (displayOrientation)
            {
                case DisplayOrientations.Landscape:
                    return Orientation.Landscape;
                case DisplayOrientations.LandscapeFlipped:
                    return Orientation.LandscapeFlipped;
                case DisplayOrientations.PortraitFlipped:
                    return Orientation.PortraitFlipped;
                default:
                    return Orientation.Portrait;
            }
        }
    }
}
