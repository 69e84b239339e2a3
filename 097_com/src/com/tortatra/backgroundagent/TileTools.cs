/*
 * Finds, updates, resets and deletes the app's live tiles through ShellTile.ActiveTiles. Lookups
 * return null when no tile matches, and the other helpers return early on a null tile, so a failed
 * lookup can be passed straight in. Updates dispatch on whether the data is IconicTileData or
 * FlipTileData. ResetTile builds blank data of the chosen kind with a zero count. Logging goes
 * through LoggingHelper with the class's tag prefix.
 */
using System;
using System.Linq;
using Microsoft.Phone.Shell;
using com.tortatra.backgroundagent;
using Logging;

namespace com.tortatra.backgroundagent
{
    public class TileTools
    {
        private const string TAG = "TileTools - ";
        
        public static ShellTile GetPrimaryTile()
        {
            // The primary tile is always the first of the active tiles.
            return ShellTile.ActiveTiles.FirstOrDefault();
        }

        public static ShellTile GetSecondaryTile(String tileNavigationUri)
        {
            // This loop only traces each tile's URI; the lookup itself is below.
            foreach (ShellTile currentTiles in ShellTile.ActiveTiles)
            {
                Uri activeTileUri = currentTiles.NavigationUri;
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "getSecondaryTile " + activeTileUri);

            }

            // Matches by substring, so the first tile whose URI contains the text wins;
            // "/Page.xaml" also matches "/Page.xaml?id=1".
            return ShellTile.ActiveTiles.FirstOrDefault(x => (x.NavigationUri.ToString()).Contains(tileNavigationUri));
        }

        
        public static void UpdateTile(ShellTile a_Tile, object a_TileData)
        {
            if (a_Tile == null || a_TileData == null) return;

            // Data of any other type passes both checks and leaves the tile unchanged.
            if (a_TileData is IconicTileData)
            {
                a_Tile.Update((IconicTileData)a_TileData);
            }
            else if (a_TileData is FlipTileData)
            {
                a_Tile.Update((FlipTileData)a_TileData);
            }
        }

        public static void SaveTileCount()
        {
        }

        public static void ResetTile(ShellTile a_Tile, TypeOfTile a_TypeOfTile)
        {
            if (a_Tile == null) return;

            switch (a_TypeOfTile)
            {
                case TypeOfTile.ICONIC:
                    IconicTileData l_IconicTileToUpdate = new IconicTileData();

                    l_IconicTileToUpdate.Count = 0;
                    l_IconicTileToUpdate.WideContent1 = "";
                    l_IconicTileToUpdate.WideContent2 = "";
                    l_IconicTileToUpdate.WideContent3 = "";

                    a_Tile.Update(l_IconicTileToUpdate);
                    break;

                case TypeOfTile.FLIP:
                    FlipTileData l_flipTileToUpdate = new FlipTileData();

                    l_flipTileToUpdate.Count = 0;
                    l_flipTileToUpdate.BackTitle = "";
                    l_flipTileToUpdate.Title = "";
                    l_flipTileToUpdate.WideBackContent = "";

                    a_Tile.Update(l_flipTileToUpdate);
                    break;

                default:
                    break;
            }
        }

        public static void DeleteTile(ShellTile a_SecondaryTile)
        {
            // Deleting the primary tile throws, so the catch logs that case instead of propagating
            // it.
            try
            {
                if (a_SecondaryTile != null)
                {
                    a_SecondaryTile.Delete();
                }
            }
            catch
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "DeleteTile - You didn't delete primary tile");
            }
        }    
    } 
}
