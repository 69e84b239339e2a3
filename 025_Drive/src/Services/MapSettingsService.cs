using System;
using System.Collections.Generic;
using System.Linq;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// The map's settings in the settings storage; in automatic mode the map is in day colours while
    /// the sun is up.
    /// </summary>
    public class MapSettingsService : IMapSettingsService
    {
        private static readonly Dictionary<PoiCategoryBundle, PoiCategory[]> Bundles = new Dictionary<PoiCategoryBundle, PoiCategory[]>
        {
            { PoiCategoryBundle.CarRepair, new[] { PoiCategory.Car_DealerAuto_Repair_Shop } },
            { PoiCategoryBundle.CarRentals, new[] { PoiCategory.Business_FacilityCarRental } },
            { PoiCategoryBundle.CashDispenser, new[] { PoiCategory.ATM_CashDispenser } },
            { PoiCategoryBundle.Hospitals, new[] { PoiCategory.Hospital_LeisureHospital } },
            { PoiCategoryBundle.Hotels, new[] { PoiCategory.Hotel_MotelPub } },
            { PoiCategoryBundle.Parking, new[] { PoiCategory.Outdoor_OpenAreaParking_Area, PoiCategory.Parking_ServiceFacility, PoiCategory.Outdoor_OpenAreaAirport_parking } },
            { PoiCategoryBundle.PetrolStation, new[] { PoiCategory.Restaurant_Service_AreaPetrol_Station } },
            { PoiCategoryBundle.Police_Emergency, new[] { PoiCategory.PublicUtility_Official_BuildingPolice_Station } },
            { PoiCategoryBundle.PostOffice, new[] { PoiCategory.Post_Office_Savings_Bank } },
            { PoiCategoryBundle.RestArea, new[] { PoiCategory.RestStopsRest_Areas } }
        };

        private readonly ISettingsStorageService storage;
        private readonly IDaylightInfoService daylight;

        public event EventHandler<EventArgs> MapSettingsChanged;

        public MapSettingsService(ISettingsStorageService storage, IDaylightInfoService daylight)
        {
            this.storage = storage;
            this.daylight = daylight;
            daylight.HasDaylightChanged += (s, e) => { if (DayNightMode == DayNightModes.Auto) Changed(); };
        }

        public bool Landmarks { get { return Get("landmarks", true); } set { Set("landmarks", value); } }
        public bool ShowFavoritesOnMap { get { return Get("favoritesOnMap", true); } set { Set("favoritesOnMap", value); } }
        public DayNightModes DayNightMode { get { return (DayNightModes)Get("dayNightMode", (int)DayNightModes.Auto); } set { Set("dayNightMode", (int)value); } }
        public bool Perspective3D { get { return Get("perspective3D", true); } set { Set("perspective3D", value); } }
        public bool Satelite { get { return Get("satellite", false); } set { Set("satellite", value); } }
        public bool AutoZoom { get { return Get("autoZoom", true); } set { Set("autoZoom", value); } }

        public List<PoiCategoryBundle> PoiCategories
        {
            get
            {
                string saved = storage.GetValueOrDefault("poiCategories", "PetrolStation,Parking");
                return saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (PoiCategoryBundle)Enum.Parse(typeof(PoiCategoryBundle), s)).ToList();
            }
            set { Set("poiCategories", string.Join(",", value)); }
        }

        public List<PoiCategory> POIs
        {
            get { return PoiCategories.SelectMany(b => Bundles[b]).ToList(); }
        }

        public bool DayMode
        {
            get { return DayNightMode == DayNightModes.Day || (DayNightMode == DayNightModes.Auto && daylight.UsingDaylight != false); }
        }

        public MapScheme Scheme
        {
            get { return Satelite ? (DayMode ? MapScheme.SatelliteDay : MapScheme.SatelliteNight) : (DayMode ? MapScheme.NormalDay : MapScheme.NormalNight); }
        }

        private bool Get(string key, bool defaultValue)
        {
            return storage.GetValueOrDefault(key, defaultValue);
        }

        private int Get(string key, int defaultValue)
        {
            return storage.GetValueOrDefault(key, defaultValue);
        }

        private void Set(string key, object value)
        {
            if (storage.AddOrUpdateValue(key, value)) Changed();
        }

        private void Changed()
        {
            if (MapSettingsChanged != null) MapSettingsChanged(this, EventArgs.Empty);
        }
    }
}
