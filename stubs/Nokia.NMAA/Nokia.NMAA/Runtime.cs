// Stands in for the native engine Nokia.NMAA's runtime: the map data's version and whether the engine may go online.
using System;

namespace Nokia.NMAA
{
    /// <summary>Whether the engine may use the network.</summary>
    public class Connection
    {
        public bool Online { get; set; }
    }

    public interface IRuntime
    {
        string MapVersion { get; }
        Connection Connection { get; }
        void Exit();
    }

    public class Runtime : IRuntime
    {
        public string MapVersion { get { return "stand-in 1.0"; } }
        public Connection Connection { get; } = new Connection();
        public bool Exited { get; private set; }

        public void Exit()
        {
            Exited = true;
        }
    }

    /// <summary>The engine's log: an app registers where its lines go.</summary>
    public interface IDebugContentHandler
    {
        void PrintText(DebugLevel level, int componentID, string text);
    }

    public class Debug
    {
        public static IDebugContentHandler ContentHandler { get; private set; }

        public void SetContentHandler(IDebugContentHandler handler)
        {
            ContentHandler = handler;
        }
    }

    /// <summary>Gives the address of a map tile (used for raster overlays such as traffic).</summary>
    public interface IRasterTileUrlProvider
    {
        string ProvideTileUrl(uint x, uint y, uint zoomLevel);
    }

    /// <summary>The map matcher's positions: the one it snapped to the road and the one it was given.</summary>
    public interface IMapMatcherObserver
    {
        event PropertyChangedHandler PropertyChanged;
        IGeoCoordinates Location { get; }
        IGeoCoordinates InputLocation { get; }
    }
}
