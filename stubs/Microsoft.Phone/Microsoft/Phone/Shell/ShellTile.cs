// Stands in for the phone's Microsoft.Phone.Shell.ShellTile (Microsoft.Phone.dll): the app's tiles are a
// real list (the primary tile first, at "/"); Create, Update and Delete change it and are recorded for the
// host to print.
using System;
using System.Collections.Generic;
using System.Linq;
using PhoneHostRuntime;

namespace Microsoft.Phone.Shell
{
    public sealed class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), null) };

        private ShellTile(Uri navigationUri, ShellTileData data)
        {
            NavigationUri = navigationUri;
            Data = data;
        }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (tiles) { return tiles.ToList(); } }
        }

        public Uri NavigationUri { get; private set; }

        // The data the tile shows now (null for a primary tile never updated).
        public ShellTileData Data { get; private set; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            Create(navigationUri, initialData, false);
        }

        public static void Create(Uri navigationUri, ShellTileData initialData, bool supportsWideTile)
        {
            if (navigationUri == null)
            {
                throw new ArgumentNullException("navigationUri");
            }
            if (initialData == null)
            {
                throw new ArgumentNullException("initialData");
            }
            lock (tiles)
            {
                if (tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
                {
                    throw new InvalidOperationException("A tile with this navigation URI already exists.");
                }
                tiles.Add(new ShellTile(navigationUri, initialData));
            }
            HostRecords.Add("tile", "Create " + navigationUri.OriginalString + " " + initialData);
        }

        public void Update(ShellTileData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Data = data;
            HostRecords.Add("tile", "Update " + NavigationUri.OriginalString + " " + data);
        }

        public void Delete()
        {
            lock (tiles)
            {
                if (tiles.IndexOf(this) == 0)
                {
                    throw new InvalidOperationException("The primary tile can't be deleted.");
                }
                tiles.Remove(this);
            }
            HostRecords.Add("tile", "Delete " + NavigationUri.OriginalString);
        }
    }
}
