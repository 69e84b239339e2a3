using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The mobile country code of the network the phone was last seen in, kept in the settings.
    /// </summary>
    public class MccStorage : IMccStorage
    {
        private const string Key = "savedMcc";
        private readonly ISettingsStorageService storage;

        public MccStorage(ISettingsStorageService storage)
        {
            this.storage = storage;
        }

        public int? Mcc
        {
            get { int mcc = storage.GetValueOrDefault(Key, -1); return mcc < 0 ? (int?)null : mcc; }
            set { storage.AddOrUpdateValue(Key, value ?? -1); }
        }

        public void DeleteSavedMcc()
        {
            Mcc = null;
        }
    }
}
