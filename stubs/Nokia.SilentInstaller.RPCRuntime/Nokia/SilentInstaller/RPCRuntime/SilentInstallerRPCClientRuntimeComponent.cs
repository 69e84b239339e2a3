// Stands in for the phone's native silent-installer RPC client: asking the installer agent to begin
// installing is a call to another process of the device, so it is recorded for the host to print.
using PhoneHostRuntime;

namespace Nokia.SilentInstaller.RPCRuntime
{
    public sealed class SilentInstallerRPCClientRuntimeComponent
    {
        /// <summary>0 when the request was handed to the installer.</summary>
        public int RequestBeginInstall()
        {
            HostRecords.Add("rpc", "SilentInstaller.RequestBeginInstall");
            return 0;
        }
    }
}
