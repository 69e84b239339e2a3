// Stands in for the maps SDK's Nokia.Maps.OneWorld map control: its centre, layers and LiveSight view; nothing is drawn, but the
// view it is set to and the markers added to its layers are printed ([map] view ..., [map] pin ...).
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
            var layers = new System.Collections.ObjectModel.ObservableCollection<Layer>();
            layers.CollectionChanged += (sender, e) => { if (e.NewItems != null) foreach (Layer layer in e.NewItems) layer.Map = this; };
            Layers = layers;
            LiveSight = new LiveSight();
        }

        public OneWorldLocationSource LocationSource { get; private set; }
        public IList<Layer> Layers { get; private set; }
        public GeoCoordinate Center { get; set; }
        public LiveSight LiveSight { get; private set; }

        // For the maps app (075): the view's offsets, the open info bubble, venues, and the view shown.
        public event EventHandler ResolveCompleted;
        public event EventHandler<InfoBubbleStatusEventArgs> InfoBubbleOpenStateChanged;

        public System.Windows.Media.TranslateTransform TranslateTransform { get; set; }
        public double HiddenMapMarginBottom { get; set; }
        public bool AreVenuesEnabled { get; set; }
        public double ZoomLevel { get; set; }
        public double Heading { get; set; }

        /// <summary>The open info bubble's data; null when none is open.</summary>
        public object InfoBubbleData { get; private set; }

        /// <summary>Shows the view at the centre (and zoom level, when given): the map is resolved, and it prints the view.</summary>
        public void SetView(GeoCoordinate center, double? zoomLevel)
        {
            Center = center;
            if (zoomLevel.HasValue) ZoomLevel = zoomLevel.Value;
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[map] view {0:0.#####},{1:0.#####} zoom {2}", center.Latitude, center.Longitude, ZoomLevel));
            if (ResolveCompleted != null) ResolveCompleted(this, EventArgs.Empty);
        }

        public void OpenInfoBubble(IMarker data)
        {
            InfoBubbleData = data;
            if (InfoBubbleOpenStateChanged != null) InfoBubbleOpenStateChanged(this, new InfoBubbleStatusEventArgs(InfoBubbleStatusEventArgs.Status.Opened, data));
        }

        public void CloseInfoBubble()
        {
            IMarker data = InfoBubbleData as IMarker;
            InfoBubbleData = null;
            if (data != null && InfoBubbleOpenStateChanged != null) InfoBubbleOpenStateChanged(this, new InfoBubbleStatusEventArgs(InfoBubbleStatusEventArgs.Status.Closed, data));
        }

        public void ResetToNorthUp()
        {
            Heading = 0;
        }

        /// <summary>Stops the map engine when the app closes.</summary>
        public static void SpinDown()
        {
        }

        public void Dispose()
        {
            LiveSight.IsVisible = false;
        }
    }

    /// <summary>The phone's position as the map reads it.</summary>
    public class OneWorldLocationSource
    {
        public bool IsStarted { get; private set; }

        public void Start()
        {
            IsStarted = true;
        }
    }

    public class InfoBubbleStatusEventArgs : EventArgs
    {
        public enum Status { Opened, Closed }

        public InfoBubbleStatusEventArgs(Status action, IMarker mapObject)
        {
            Action = action;
            MapObject = mapObject;
        }

        public Status Action { get; private set; }
        public IMarker MapObject { get; private set; }
    }

    public class Layer
    {
        public Layer()
        {
            // A marker added to a layer of a map is shown there: printed as the map's pin.
            var objects = new System.Collections.ObjectModel.ObservableCollection<IMarker>();
            objects.CollectionChanged += (sender, e) =>
            {
                if (Map == null || e.NewItems == null) return;
                foreach (IMarker marker in e.NewItems)
                    Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[map] pin \"{0}\" at {1:0.#####},{2:0.#####}",
                        marker.Title, marker.Location != null ? marker.Location.Latitude : double.NaN, marker.Location != null ? marker.Location.Longitude : double.NaN));
            };
            MapObjects = objects;
        }

        public IList<IMarker> MapObjects { get; private set; }

        /// <summary>The map whose layer this is.</summary>
        public MapControl Map { get; internal set; }
    }
}
