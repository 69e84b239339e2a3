/*
 * Base for a single Start tile per subclass. Pin creates the tile from CreateTile at the subclass
 * Uri unless one is already pinned, and Unpin deletes it.
 */
using Microsoft.Phone.Shell;
using System;
using System.Linq;

namespace Drive.Utils
{
    public abstract class Pinner
    {
        public bool IsPinned()
        {
            return FindTile() != null;
        }

        public void Pin()
        {
            if (IsPinned())
            {
                return;
            }

            ShellTileData tileData = CreateTile();
            // A subclass returning null tile data means nothing gets pinned.
            if (tileData == null)
            {
                return;
            }

            ShellTile.Create(new Uri(Uri, UriKind.Relative), tileData, true);
        }

        public void Unpin()
        {
            var tile = FindTile();
            if (tile != null)
            {
                tile.Delete();
            }
        }

        private ShellTile FindTile()
        {
            // A null Uri means the tile is never found; otherwise the first active tile whose
            // navigation URI contains Uri as a substring counts as pinned.
            return Uri == null ? null : ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(Uri));
        }

        protected abstract ShellTileData CreateTile();

        protected abstract string Uri { get; }
    }
}
