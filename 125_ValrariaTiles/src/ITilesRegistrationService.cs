/*
 * Declares a one-method contract that FastResolver resolves to a single cached instance.
 */
namespace Valraria.Tiles
{
    using velneNex.Umbrella.Utilities.Tiles;

    public interface ITilesRegistrationService
    {
        void RegisterTiles();
    }
}
