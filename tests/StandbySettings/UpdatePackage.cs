using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using MarketplaceUpdate;
using ServiceUpdaterPRT;

namespace Tests.StandbySettings
{
    /// <summary>An app package's service update: a plugin registered on the phone at 1.0.0.0, and the package's
    /// Updates\MarketplaceUpdates.xml with the new plugin encoded as shipped. Dispose removes the package's files.</summary>
    internal sealed class UpdatePackage : IDisposable
    {
        public const string Plugins = "Software\\OEM\\Nokia\\NokiaSvcHost\\Plugins\\G\\";
        public readonly string Name = "S" + Guid.NewGuid().ToString("N");
        private readonly string manifest = Path.Combine(AppContext.BaseDirectory, "Updates", "MarketplaceUpdates.xml");
        private readonly string plugin;

        public UpdatePackage(string version, bool goodHash, string extra = "")
        {
            Environment.SetEnvironmentVariable("PHONE_OEMFOLDER", Path.Combine(Path.GetTempPath(), "oem-" + Name));
            ServiceUpdaterUtils.SetRegistryString(Plugins + Name, "Path", "\\old.dll");
            ServiceUpdaterUtils.SetRegistryString(Plugins + Name, "Version", "1.0.0.0");
            Type copy = typeof(ServiceUpdater).GetNestedType("FileCopyAction", BindingFlags.NonPublic);
            string key = (string)copy.GetField("ENCRYPTION_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            byte[] bytes = Encoding.ASCII.GetBytes("PLUGIN " + version);
            string sha1 = goodHash ? Convert.ToHexString(SHA1.HashData(bytes)) : new string('0', 40);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)key[i % key.Length];
            plugin = Path.Combine(AppContext.BaseDirectory, "Updates", Name + ".bin");
            Directory.CreateDirectory(Path.GetDirectoryName(plugin));
            File.WriteAllBytes(plugin, bytes);
            File.WriteAllText(manifest, "<MarketplaceUpdates><Service Name=\"" + Name + "\" Group=\"G\" Version=\"" + version + "\" SrcName=\"" + Name
                + ".bin\" SHA1=\"" + sha1 + "\">" + extra + "</Service></MarketplaceUpdates>");
        }

        public string Registered(string valueName)
        {
            return ServiceUpdaterUtils.GetRegistryString(Plugins + Name, valueName);
        }

        public void Dispose()
        {
            File.Delete(manifest);
            File.Delete(plugin);
            Environment.SetEnvironmentVariable("PHONE_OEMFOLDER", null);
        }
    }
}
