using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Nokia.Maps.Navigation;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.UIComponents.Helper;

namespace Nokia.Maps.Services
{
    /// <summary>The app's settings, kept in a file of the isolated store and saved on Save and when the app ends.</summary>
    public class SettingsService : IApplicationService
    {
        private const string SettingsFile = "ApplicationSettings.dat";
        private static SettingsService current;

        private SettingsService()
        {
            SdkSettings = new SdkSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(SettingsFile))
                {
                    using (var stream = store.OpenFile(SettingsFile, FileMode.Open))
                    using (var bytes = new MemoryStream())
                    {
                        stream.CopyTo(bytes);
                        ApplicationSettings = new ApplicationSettings(bytes.ToArray());
                        return;
                    }
                }
            }
            ApplicationSettings = new ApplicationSettings();
        }

        public static SettingsService Current
        {
            get { return current ?? (current = new SettingsService()); }
        }

        public ApplicationSettings ApplicationSettings { get; private set; }

        public SdkSettings SdkSettings { get; private set; }

        public void Save()
        {
            byte[] bytes = ApplicationSettings.Serialize();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(SettingsFile))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public void StartService(ApplicationServiceContext context)
        {
        }

        public void StopService()
        {
            Save();
        }
    }

    /// <summary>The map engine's settings: the view that the map shows by default.</summary>
    public class SdkSettings
    {
        public SdkSettings()
        {
            DefaultCenter = new GeoCoordinate(0, 0);
            DefaultZoomLevel = 2;
        }

        public GeoCoordinate DefaultCenter { get; set; }
        public double DefaultZoomLevel { get; set; }
    }

    /// <summary>The app's one map (the maps SDK's control, which draws nothing here), its layers and view.</summary>
    public class MapService : IApplicationService
    {
        private readonly SdkSettings sdkSettings;

        public MapService(SdkSettings sdkSettings)
        {
            this.sdkSettings = sdkSettings;
            RevGeoCoderService = new RevGeoCoderService();
        }

        public static MapService Current { get; private set; }

        public MapControl MapControl { get; private set; }

        public RevGeoCoderService RevGeoCoderService { get; private set; }

        /// <summary>The map shows the default view, not one that a page or the user chose.</summary>
        public bool IsDefaultPosition { get; private set; }

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
            MapControl = new MapControl(new OneWorldLocationSource());
            MapControl.Layers.Add(AppLayers.FavoritesLayer);
            MapControl.Layers.Add(AppLayers.PinLayer);
        }

        public void StopService()
        {
        }

        public void ApplyDefaults()
        {
            MapControl.SetView(sdkSettings.DefaultCenter, sdkSettings.DefaultZoomLevel);
            IsDefaultPosition = true;
        }

        /// <summary>Shows the view that a map message gives: its bounding box, else its centre.</summary>
        public void ShowMapView(MapNavigationMessage message)
        {
            GeoCoordinate center = message.Center;
            if (Helper.IsLocationRectangleValid(message.BoundingBox))
            {
                center = new GeoCoordinate((message.BoundingBox.North + message.BoundingBox.South) / 2, (message.BoundingBox.West + message.BoundingBox.East) / 2);
            }
            if (center != null && !center.IsUnknown)
            {
                MapControl.SetView(center, message.ZoomLevel);
                IsDefaultPosition = false;
            }
        }

        public void CloseInfoBubble()
        {
            MapControl.CloseInfoBubble();
        }

        /// <summary>The my-position bubble belongs to the map engine, which draws nothing here.</summary>
        public Task HandleMyPositionInfobubbleInitialState(bool show)
        {
            return Task.FromResult(show);
        }
    }

    /// <summary>The maps' reverse geocoding service, which this fragment cannot reach: a lookup finds nothing.</summary>
    public class RevGeoCoderService
    {
        public Task<RevGeoEntity> GetReverseLookupAsync(GeoCoordinate location)
        {
            return Task.FromResult<RevGeoEntity>(null);
        }

        public Task<IEnumerable<RevGeoEntity>> GetReverseLookupAsync(GeoCoordinate[] locations)
        {
            return Task.FromResult(locations.Select(l => (RevGeoEntity)null));
        }
    }

    /// <summary>The places service (search, details, photo uploads), which this fragment cannot reach.</summary>
    public class PlaceService : IApplicationService
    {
        public static PlaceService Current { get; private set; }

        /// <summary>Whether the requests carry the analytics ids.</summary>
        public bool TrackingEnabled { get; set; }

        /// <summary>A photo upload cut short by a tombstone would be resumed; no upload is kept here.</summary>
        public static void CheckForIncompleteUpload()
        {
        }

        /// <summary>The details of the places with those ids; the service cannot be reached, so none.</summary>
        public Task<IEnumerable<SearchResult>> GetPlacesDetailsAsync(string[] ids)
        {
            return Task.FromResult(Enumerable.Empty<SearchResult>());
        }

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
        }

        public void StopService()
        {
        }
    }

    /// <summary>The URL shortener of shared places, which this fragment cannot reach.</summary>
    public class ShortenUrlService : IApplicationService
    {
        public static ShortenUrlService Current { get; private set; }

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
        }

        public void StopService()
        {
        }
    }

    /// <summary>Map data updates; the maps' update service cannot be reached, so none is found.</summary>
    public class MapUpdateManager
    {
        private static readonly MapUpdateManager current = new MapUpdateManager();

        public static MapUpdateManager Current
        {
            get { return current; }
        }

        public void CheckForUpdates()
        {
        }
    }

    /// <summary>The map engine's statistics events; the engine stand-in records none.</summary>
    public class MapEngineStatistics
    {
        private static readonly MapEngineStatistics current = new MapEngineStatistics();

        public static MapEngineStatistics Current
        {
            get { return current; }
        }

        public IEnumerable<MapEngineStatistic> RetrieveEvents()
        {
            return Enumerable.Empty<MapEngineStatistic>();
        }
    }

    public class MapEngineStatistic
    {
        public string Name { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }
}
