/*
 * Traffic display and polling settings. Because the contract extends INotifyPropertyChanged,
 * observers can subscribe to PropertyChanged to follow value changes.
 */
using System.ComponentModel;

namespace Drive.Services.Interfaces
{
    public interface ITrafficSettingsService : INotifyPropertyChanged
    {
        uint MinZoomLevelRasterTraffic { get; set; }
        uint MinZoomLevelVectorTraffic { get; set; }
        uint RasterCacheTimeout { get; set; }
        uint PollingRadius { get; set; }
        long PollingInterval { get; set; }
        bool TrafficEnabled { get; set; }
        bool HideTrafficOutsideRoute { get; set; }
    }
}
