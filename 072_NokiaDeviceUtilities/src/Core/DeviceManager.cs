using System;
using System.Globalization;
using Microsoft.Phone.Info;
using Nokia.Device.Utilities.Data;
using Nokia.Device.Utilities.HelperFiles;
using Nokia.Device.Utilities.Interface;

namespace Nokia.Device.Utilities.Core
{
    /// <summary>
    /// Reads the device's and the active SIM's details. The SIM is the one the phone reports in
    /// PHONE_SIM as "MCC,MNC,MSIN" (with optional ",NetworkMCC,NetworkMNC" when roaming); without it
    /// the phone has no SIM and GetActiveSimDetails returns null.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        public event SimStateChangedHandler SimStateChanged;

        public DeviceData GetDeviceDetails()
        {
            object id;
            string serial = DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out id) && id is byte[]
                ? BitConverter.ToString((byte[])id).Replace("-", "")
                : null;
            return new DeviceData(serial);
        }

        public SimData GetActiveSimDetails()
        {
            string sim = Environment.GetEnvironmentVariable("PHONE_SIM");
            if (string.IsNullOrEmpty(sim)) return null;
            string[] codes = sim.Split(',');
            if (codes.Length < 3) return null;
            string mcc = codes[0].Trim(), mnc = codes[1].Trim(), msin = codes[2].Trim();
            string networkMcc = codes.Length > 4 ? codes[3].Trim() : mcc;
            string networkMnc = codes.Length > 4 ? codes[4].Trim() : mnc;
            return new SimData(mcc + mnc + msin, mcc, mnc, msin, networkMcc, networkMnc);
        }

        public string GenerateMCCFromDeviceCulture()
        {
            return new MobileCountryCodeConvertor().GetMCCFromCountryCode(RegionInfo.CurrentRegion.TwoLetterISORegionName);
        }

        public void Dispose()
        {
            SimStateChanged = null;
        }
    }
}
