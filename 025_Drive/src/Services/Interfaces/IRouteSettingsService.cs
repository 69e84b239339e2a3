/*
 * Route preference contract: a route type, one Allow flag per road kind, a read-only AllSettingsOn
 * summary, a settable HasChanges flag, and calls to enable all, save as defaults or restore
 * defaults.
 */
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface IRouteSettingsService
    {
        TRouteType RouteType { get; set; }
        bool AllowFerries { get; set; }
        bool AllowMotorways { get; set; }
        bool AllowRailFerries { get; set; }
        bool AllowTollRoads { get; set; }
        bool AllowTunnels { get; set; }
        bool AllowUnpavedRoads { get; set; }
        bool AllSettingsOn { get; }
        bool HasChanges { get; set; }

        void EnableAll();
        void SaveAsDefaults();
        void RestoreDefaults();
    }
}
