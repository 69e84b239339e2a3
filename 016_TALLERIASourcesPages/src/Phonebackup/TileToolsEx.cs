namespace Phonebackup
{
    using System;
    using Microsoft.Phone.Shell;
    using com.tortatra.backgroundagent;

    public static class TileToolsEx
    {
        /// <summary>Pins a secondary tile that opens the page, unless one is pinned already; true when it was pinned.</summary>
        public static bool CreateSecondaryTile(FlipTileData a_TileData, string a_NavigationUri)
        {
            if (TileTools.GetSecondaryTile(a_NavigationUri) != null) return false;
            ShellTile.Create(new Uri(a_NavigationUri, UriKind.Relative), a_TileData, true);
            return true;
        }
    }
}
