using System;
using System.Globalization;
using Nokia.Device.Utilities.Core;
using Nokia.Device.Utilities.Data;
using Xunit;

namespace Tests.NokiaDeviceUtilities
{
    public class DeviceManagerTests
    {
        private static SimData Sim(string codes)
        {
            Environment.SetEnvironmentVariable("PHONE_SIM", codes);
            try
            {
                using (DeviceManager manager = new DeviceManager())
                {
                    return manager.GetActiveSimDetails();
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_SIM", null);
            }
        }

        [Fact]
        public void ActiveSim_GivesItsCountry_HashAndChangeCheck()
        {
            SimData sim = Sim("244,05,1234567890");
            Assert.Equal("244051234567890", sim.IMSI);
            Assert.Equal("FI", sim.CountryCode);
            Assert.True(sim.HasValidData());
            Assert.Equal(20, sim.HashedMSIN.Length);
            string hash = sim.GetSIMDataHash();
            Assert.False(sim.HasSIMDataChanged(hash));
            Assert.True(sim.HasSIMDataChanged(null));
            Assert.True(Sim("244,05,1234567899").HasSIMDataChanged(hash));
        }

        [Fact]
        public void DeviceDetails_AndTheCultureMcc()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                CultureInfo.CurrentCulture.ClearCachedData();
                DeviceManager manager = new DeviceManager();
                Assert.Equal("262", manager.GenerateMCCFromDeviceCulture());
                Assert.False(string.IsNullOrEmpty(manager.GetDeviceDetails().UniqueDeviceSerialNumber));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                culture.ClearCachedData();
            }
        }

        [Fact]
        public void NoSim_UnknownMcc_AndMissingMsin()
        {
            Assert.Null(Sim(null));
            SimData unknown = Sim("999,01,123");
            Assert.Null(unknown.CountryCode);
            Assert.True(unknown.HasValidData());
            Assert.False(Sim("244,05,").HasValidData());
        }
    }
}
