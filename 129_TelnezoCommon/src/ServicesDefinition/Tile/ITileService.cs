/*
 * Contract for setting the app tile's image and texts, setting or incrementing its count, and
 * clearing either.
 */
namespace Telnezo.Common.ServicesDefinition.Tile
{
    public interface ITileService
    {
        void UpdateTile(string image, string text01, string text02);

        void UpdateCount(int activityCount);

        void UpdateCountPlusOne();

        void ClearAll();

        void ClearCount();
    }
}
