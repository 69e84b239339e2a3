using System;
using Nokia.SilentInstaller.Agent;
using Nokia.SilentInstaller.Runtime;
using Xunit;

namespace Tests.NokiaSilentInstallerAgent
{
    public class MultivariantInstallManagerTests
    {
        private const string MultivariantKey = @"Software\OEM\Nokia\MultiVariant";

        // The registry values are written in the runtime, which the managers share.
        [Theory]
        [InlineData(2u, 0u, 2u, "")]          // the apps were installed already
        [InlineData(0u, 1u, 0u, "")]          // multivariant ran at boot
        [InlineData(0u, 2u, 0u, "")]          // not run, but no package paths: nothing to install
        [InlineData(0u, 0u, 1u, "")]          // enabled, but no install request can come
        public void StartWork_WithNothingToInstall_CompletesAtOnce(uint completed, uint warmboot, uint enabled, string packagePaths)
        {
            CSilentInstallerRuntime runtime = CSilentInstallerRuntime.GetInstance();
            string root = @"SOFTWARE\OEM\Nokia\SIAgent\Test" + Guid.NewGuid().ToString("N");
            runtime.SetRegDWORDValue(root, "Completed", completed);
            runtime.SetRegDWORDValue(MultivariantKey, "Warmboot", warmboot);
            runtime.SetRegDWORDValue(MultivariantKey, "Enabled", enabled);
            runtime.SetRegSZValue(@"Software\OEM", "MVPackagePaths", packagePaths);
            InstallManager manager = new MultivariantInstallManager(new InstallDataProvider { AppsInstallCompleted = "Completed", SilentInstallerRootRegistryPath = root });
            int completions = 0;
            manager.WorkCompleted += (sender, e) => completions++;

            InstallManagerState state;
            manager.StartWork(out state);

            Assert.Equal(InstallManagerState.READY, state);
            Assert.Equal(1, completions);
        }
    }
}
