/*
 * Registers the parameters shared by every platform: visitor and session identifiers read from the
 * key-value store, OS and app details from the environment and config, and region and language
 * names. Store-backed values are not cached, so each query sees the store's current session start
 * time.
 */
using System;
using System.Globalization;
using System.Net.NetworkInformation;
using Cysarex.Mobile.Analytics.Storeage;

namespace Cysarex.Mobile.Analytics.Events
{
    public class WTParamsCommon : WTParamsBase
    {
        protected WTKeyValuePairStore _KVPStore;
        protected WTDCConfig _Config;

        public WTParamsCommon(WTDCConfig config, WTKeyValuePairStore KVPStore)
        {
            _KVPStore = KVPStore;
            _Config = config;

            AddParam("WT.co_f", () => _KVPStore["anonymousUserId"]);
            AddParam("WT.vtid", () => _KVPStore["anonymousUserId"]);
            AddParam("WT.vtvs", () => _KVPStore["currentSessionStartTime"]);
            // Builds the session id as the user id, a dot, then the session start, so "u1" and
            // "500" give "u1.500".
            AddParam("WT.vt_sid", () => _KVPStore["anonymousUserId"] + "." + _KVPStore["currentSessionStartTime"]);

            AddParam("WT.os", () => Convert.ToString(Environment.OSVersion), true);
            AddParam("WT.co", () => "yes", true);
            AddParam("WT.av", () => _Config.wt_dc_app_version);
            AddParam("WT.a_nm", () => _Config.wt_dc_app_name);
            AddParam("WT.a_cat", () => _Config.wt_dc_app_category, true);
            AddParam("WT.a_pub", () => _Config.wt_dc_app_publisher, true);

            AddParam("WT.uc", () => RegionInfo.CurrentRegion.EnglishName);
            AddParam("WT.ul", () => CultureInfo.CurrentCulture.EnglishName);
        }
    }
}
