/*
 * Fills a WTEvent with Windows Phone parameters and makes sure an anonymous user ID exists first.
 * EventCollectionPrep stores that ID in the key-value store and then runs session maintenance.
 * CollectEventData then adds the URI and each parameter from WTWP7Parameters with validation on,
 * so entries that break the key, value or 4096-character query limit are dropped.
 */
using Cysarex.Mobile.Analytics.Events.WP7;
using Cysarex.Mobile.Analytics.Utils;
using Cysarex.Mobile.Analytics.Storeage;
using Microsoft.Phone.Info;

namespace Cysarex.Mobile.Analytics.Events
{
    internal class WTParameterFactoryWP7 : WTParameterFactoryBase 
    {
        public WTParameterFactoryWP7(WTDCConfig dcsConfig, WTKeyValuePairStore KVPStore)
        {

            this._dcsConfig = dcsConfig;
            this._KVPStore = KVPStore;
            this._WTParams = new WTWP7Parameters(dcsConfig, KVPStore);
        }


        public override void CollectEventData(WTEvent evt, string uri)
        {
            // dcsuri goes in before the other parameters so it takes query space first; isValidHit
            // treats a hit without it as broken.
            evt.AddOrReplace("dcsuri", uri, true);
            foreach (var kvp in _WTParams.AllParameters)
            {
                evt.AddOrReplace(kvp, true);
            }
        }

        public override void EventCollectionPrep(WTEvent evt)
        {
            DoUIDWork();
            DoSessionMaintenanceWork(evt);
        }

        protected void DoUIDWork()
        {

            string val;
            // An ID already in the store is kept, so one is only created when none is stored.
            if (!_KVPStore.TryGet("anonymousUserId", out val))
            {
                string uid;
                try
                {
                    uid = GetUniqueDeviceID();
                }
                catch
                {
                    // Any exception from reading or hashing the device ID falls back to
                    // CreateRandomID.
                    uid = CreateRandomID();
                }

               _KVPStore.Add("anonymousUserId", uid);


            }
        }

        private string GetUniqueDeviceID()
        {

            string base64_string;
            byte[] rawDeviceUID = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];

            // The raw device ID bytes are hashed to a long, which is then written as URL-safe
            // base64.
            long uid = WTHashUtils.APHash(rawDeviceUID);
            base64_string = WTHashUtils.longToBase64URLSafe(uid);
            return base64_string;
        }
    }
}
