/*
 * Contract for map display settings. It holds user choices such as landmarks, favourites on the
 * map, day/night mode, 3D, satellite, POI bundles and auto zoom. It also exposes read-only POIs,
 * Scheme and DayMode values and one change event.
 */
using System;
using System.Collections.Generic;
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// Auto is a third choice beside fixed Day and Night, while DayMode is a read-only bool, so
    /// under Auto it has to be resolved rather than set.
    /// </summary>
    public enum DayNightModes { Day, Night, Auto }
    public enum PoiCategoryBundle { CarRepair, CarRentals, CashDispenser, Hospitals, Hotels, Parking, PetrolStation, Police_Emergency, PostOffice, RestArea }

    public interface IMapSettingsService
    {
        event EventHandler<EventArgs> MapSettingsChanged;

        bool Landmarks { get; set; }
        bool ShowFavoritesOnMap { get; set; }
        DayNightModes DayNightMode { get; set; }
        bool Perspective3D { get; set; }
        bool Satelite { get; set; }
        /// <summary>
        /// Callers pick coarse PoiCategoryBundle values here, while POIs exposes the library's
        /// PoiCategory list.
        /// </summary>
        List<PoiCategoryBundle> PoiCategories { get; set; }
        bool AutoZoom { get; set; }

        List<PoiCategory> POIs { get; }
        MapScheme Scheme { get; }
        bool DayMode { get;  }
    }
}
