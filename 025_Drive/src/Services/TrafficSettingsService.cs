using System.ComponentModel;
using System.Runtime.CompilerServices;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// How traffic is fetched and shown, in the settings storage.
    /// </summary>
    public class TrafficSettingsService : ITrafficSettingsService
    {
        private readonly ISettingsStorageService storage;

        public event PropertyChangedEventHandler PropertyChanged;

        public TrafficSettingsService(ISettingsStorageService storage)
        {
            this.storage = storage;
        }

        public uint MinZoomLevelRasterTraffic { get { return Get(10u); } set { Set(value); } }
        public uint MinZoomLevelVectorTraffic { get { return Get(12u); } set { Set(value); } }
        public uint RasterCacheTimeout { get { return Get(300u); } set { Set(value); } }
        public uint PollingRadius { get { return Get(20000u); } set { Set(value); } }
        public long PollingInterval { get { return Get(300000L); } set { Set(value); } }
        public bool TrafficEnabled { get { return Get(true); } set { Set(value); } }
        public bool HideTrafficOutsideRoute { get { return Get(false); } set { Set(value); } }

        private T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            return storage.GetValueOrDefault("traffic." + name, defaultValue);
        }

        private void Set(object value, [CallerMemberName] string name = null)
        {
            if (storage.AddOrUpdateValue("traffic." + name, value) && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
