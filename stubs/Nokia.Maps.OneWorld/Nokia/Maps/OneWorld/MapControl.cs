// Stands in for the maps SDK's Nokia.Maps.OneWorld map control: its centre, layers and LiveSight view; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows.Controls;

namespace Nokia.Maps.OneWorld
{
    public class MapControl : Grid, IDisposable
    {
        public MapControl(OneWorldLocationSource locationSource)
        {
            LocationSource = locationSource;
            Layers = new List<Layer>();
            LiveSight = new LiveSight();
        }

        public OneWorldLocationSource LocationSource { get; private set; }
        public IList<Layer> Layers { get; private set; }
        public GeoCoordinate Center { get; set; }
        public LiveSight LiveSight { get; private set; }

        public void Dispose()
        {
            LiveSight.IsVisible = false;
        }
    }

    /// <summary>The phone's position as the map reads it.</summary>
    public class OneWorldLocationSource
    {
    }

    public class Layer
    {
        public Layer()
        {
            MapObjects = new List<IMarker>();
        }

        public IList<IMarker> MapObjects { get; private set; }
    }
}
