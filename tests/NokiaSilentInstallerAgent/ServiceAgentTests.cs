using System;
using System.IO;
using Nokia.SilentInstaller.Runtime;
using PhoneHost;
using Xunit;

namespace Tests.NokiaSilentInstallerAgent
{
    public class ServiceAgentTests
    {
        // The agent waits 30 s after boot before it starts its install managers, as the code says.
        [Fact]
        public void Boot_InstallsTheMultivariantPreloadedApps()
        {
            string dir = Path.Combine(Path.GetTempPath(), "siagent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string provxml = Path.Combine(dir, "apps.provxml");
            File.WriteAllText(provxml, "<wap-provisioningdoc><characteristic type=\"AppInstall\">"
                + "<characteristic type=\"{11111111-2222-3333-4444-555555555555}\">"
                + "<parm name=\"Title\" value=\"Weather\"/><parm name=\"XAPPath\" value=\"\\apps\\Weather.xap\"/>"
                + "<parm name=\"InstanceID\" value=\"{aaaaaaaa-2222-3333-4444-555555555555}\"/>"
                + "<parm name=\"OfferID\" value=\"{bbbbbbbb-2222-3333-4444-555555555555}\"/>"
                + "<parm name=\"LicensePath\" value=\"\\apps\\Weather.xml\"/></characteristic></characteristic></wap-provisioningdoc>");
            try
            {
                CSilentInstallerRuntime runtime = CSilentInstallerRuntime.GetInstance();
                runtime.SetRegDWORDValue(@"Software\OEM\Nokia\MultiVariant", "Warmboot", 2);
                runtime.SetRegSZValue(@"Software\OEM", "MVPackagePaths", provxml);
                Host host = new Host();
                host.Start("Nokia.SilentInstaller.Agent");
                string output = host.Execute("agent SilentInstallerServiceAgent");

                Assert.Contains("[agent] SilentInstallerServiceAgent OnBoot", output);
                Assert.Contains("[Install] Weather from ", output);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
