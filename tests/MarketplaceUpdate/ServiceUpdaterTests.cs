using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using MarketplaceUpdate;
using ServiceUpdaterPRT;
using Xunit;

namespace Tests.MarketplaceUpdate
{
    [Collection("PhoneHost")]
    public class ServiceUpdaterTests
    {
        private const string Plugins = "Software\\OEM\\Nokia\\NokiaSvcHost\\Plugins\\";
        private static readonly string OemFolder = Path.Combine(Path.GetTempPath(), "qb-oem-" + Guid.NewGuid().ToString("N"));

        private sealed class UpdatesApp : Application
        {
        }

        public ServiceUpdaterTests()
        {
            Environment.SetEnvironmentVariable("PHONE_OEMFOLDER", OemFolder);
            if (Application.Current == null) new UpdatesApp();
        }

        // A registered service "G\<name>" at version 1.0.0.0, and its package file Updates\<name>.bin encoded as shipped.
        private static string Register(string plugin)
        {
            string name = "S" + Guid.NewGuid().ToString("N");
            ServiceUpdaterUtils.SetRegistryString(Plugins + "G\\" + name, "Path", "\\old.dll");
            ServiceUpdaterUtils.SetRegistryString(Plugins + "G\\" + name, "Version", "1.0.0.0");
            Type copy = typeof(ServiceUpdater).GetNestedType("FileCopyAction", BindingFlags.NonPublic);
            string key = (string)copy.GetField("ENCRYPTION_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            byte[] bytes = Encoding.ASCII.GetBytes(plugin);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)key[i % key.Length];
            string file = Path.Combine(AppContext.BaseDirectory, "Updates", name + ".bin");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            return name;
        }

        private static XDocument Manifest(string name, string version, string sha1, string extra = "", string attributes = "")
        {
            return XDocument.Parse("<MarketplaceUpdates><Service Name=\"" + name + "\" Group=\"G\" Version=\"" + version + "\" SrcName=\"" + name
                + ".bin\" SHA1=\"" + sha1 + "\" " + attributes + ">" + extra + "</Service></MarketplaceUpdates>");
        }

        private static string Sha1(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void ProcessServiceUpdates_InstallsTheNewPluginAndPointsTheRegistryAtIt()
        {
            string name = Register("PLUGIN v2");
            XDocument manifest = Manifest(name, "2.0.0.0", Sha1("PLUGIN v2"), "<RegDWORD Path=\"Software\\" + name + "\" KeyName=\"Level\" KeyValue=\"7\"/>");

            Assert.True(ServiceUpdater.ProcessServiceUpdates(manifest));

            byte[] stored;
            Assert.Equal(0u, ServiceUpdaterUtils.LoadOEMFile("G_" + name + "_2.0.0.0.dll", out stored));
            Assert.Equal("PLUGIN v2", Encoding.ASCII.GetString(stored));
            Assert.Equal("\\Data\\SharedData\\OEM\\Public\\G_" + name + "_2.0.0.0.dll", ServiceUpdaterUtils.GetRegistryString(Plugins + "G\\" + name, "Path"));
            Assert.Equal("2.0.0.0", ServiceUpdaterUtils.GetRegistryString(Plugins + "G\\" + name, "Version"));
            bool completed;
            Assert.Equal(7, ServiceUpdaterUtils.GetRegistryValue("Software\\" + name, "Level", out completed));
        }

        [Fact]
        public void ProcessServiceUpdates_KeepsTheRunningVersionsFileAndCleansUpOlderOnes()
        {
            string name = Register("PLUGIN");
            Assert.True(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", Sha1("PLUGIN"))));
            Assert.True(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "3.0.0.0", Sha1("PLUGIN"))));
            Assert.True(ServiceUpdaterUtils.CheckIfFileExists("G_" + name + "_2.0.0.0.dll"));
            Assert.True(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "4.0.0.0", Sha1("PLUGIN"))));

            Assert.False(ServiceUpdaterUtils.CheckIfFileExists("G_" + name + "_2.0.0.0.dll"));
            Assert.True(ServiceUpdaterUtils.CheckIfFileExists("G_" + name + "_3.0.0.0.dll"));
        }

        [Fact]
        public void ProcessServiceUpdates_ABadChecksumRevertsEveryActionOfTheService()
        {
            string name = Register("PLUGIN");
            XDocument manifest = Manifest(name, "2.0.0.0", new string('0', 40), "<RegString Path=\"Software\\" + name + "\" KeyName=\"Mode\" KeyValue=\"on\"/>");

            Assert.Throws<ServiceUpdater.ServiceUpdaterException>(() => ServiceUpdater.ProcessServiceUpdates(manifest));

            Assert.False(ServiceUpdaterUtils.CheckIfFileExists("G_" + name + "_2.0.0.0.dll"));
            Assert.False(ServiceUpdaterUtils.CheckIfRegistryKeyExists("Software\\" + name, "Mode"));
            Assert.Equal("1.0.0.0", ServiceUpdaterUtils.GetRegistryString(Plugins + "G\\" + name, "Version"));
        }

        [Fact]
        public void ProcessServiceUpdates_ResumesAnUpdateThatStoppedAfterWritingItsPlugin()
        {
            // An earlier run stored its flags and wrote the plugin file, then stopped.
            string name = Register("PLUGIN v2");
            IsolatedStorageSettings.ApplicationSettings[name + "_SU_Processing"] = true;
            IsolatedStorageSettings.ApplicationSettings[name + "_SU_OldVersion"] = "1.0.0.0";
            Assert.Equal(0u, ServiceUpdaterUtils.StoreOEMFile("G_" + name + "_2.0.0.0.dll", Encoding.ASCII.GetBytes("PLUG"), 4));

            Assert.True(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", Sha1("PLUGIN v2"))));

            byte[] stored;
            Assert.Equal(0u, ServiceUpdaterUtils.LoadOEMFile("G_" + name + "_2.0.0.0.dll", out stored));
            Assert.Equal("PLUGIN v2", Encoding.ASCII.GetString(stored));
            Assert.Equal("2.0.0.0", ServiceUpdaterUtils.GetRegistryString(Plugins + "G\\" + name, "Version"));
            Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains(name + "_SU_Processing"));
        }

        [Fact]
        public void ProcessServiceUpdates_SkipsServicesThatDoNotApply()
        {
            string name = Register("PLUGIN");
            string sha1 = Sha1("PLUGIN");

            Assert.False(ServiceUpdater.ProcessServiceUpdates(Manifest("Absent" + name, "2.0.0.0", sha1)));
            Assert.False(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "1.0.0.0", sha1)));
            Assert.False(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", sha1, "", "Device=\"OtherPhone;Lumia\"")));
            Assert.False(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", sha1, "", "Resolution=\"wxga;720p\"")));
            Assert.False(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", sha1, "", "MinBSP=\"99.0\"")));
            Assert.False(ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", sha1, "", "MaxBSP=\"0.9\"")));
            Assert.False(ServiceUpdaterUtils.CheckIfFileExists("G_" + name + "_2.0.0.0.dll"));
        }

        [Fact]
        public void GetAvailableServiceUpdates_ListsAServiceOnlyWhenItIsRegisteredAtThePackagesVersion()
        {
            using (var package = new Tests.StandbySettings.UpdatePackage("2.0.0.0", true))
            {
                Assert.Empty(ServiceUpdater.GetAvailableServiceUpdates(null));
                Assert.True(ServiceUpdater.ProcessServiceUpdates());
                Assert.Equal(new Version(2, 0, 0, 0), Assert.Single(ServiceUpdater.GetAvailableServiceUpdates(null)).ServiceVersion);
            }
        }

        [Fact]
        public void ProcessServiceUpdates_RejectsMalformedManifests()
        {
            string name = Register("PLUGIN");
            string sha1 = Sha1("PLUGIN");

            Assert.Throws<ServiceUpdater.ServiceUpdaterException>(() => ServiceUpdater.ProcessServiceUpdates(XDocument.Parse("<Updates/>")));
            Assert.Throws<ServiceUpdater.ServiceUpdaterException>(() => ServiceUpdater.ProcessServiceUpdates(Manifest(name, "", sha1)));
            Assert.Throws<ServiceUpdater.ServiceUpdaterException>(() => ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0", sha1)));
            Assert.Throws<ServiceUpdater.ServiceUpdaterException>(() => ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", sha1, "", "MinOS=\"8\"")));
            Assert.Throws<ServiceUpdater.ServiceUpdaterException>(() => ServiceUpdater.ProcessServiceUpdates(Manifest(name, "2.0.0.0", sha1, "<RegDWORD Path=\"P\" KeyName=\"K\" KeyValue=\"0x10\"/>")));
            Assert.False(ServiceUpdater.ProcessServiceUpdates());
        }
    }
}
