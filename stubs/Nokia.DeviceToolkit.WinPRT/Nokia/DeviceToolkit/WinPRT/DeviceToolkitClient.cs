// Stands in for the phone maker's device toolkit client (Nokia.DeviceToolkit.WinPRT.DeviceToolkitClient): privileged
// device requests. Here there is no device: each request is printed, a reboot is only recorded, and the OEM
// provisioning files to copy do not exist, so none are copied.
using System;

namespace Nokia.DeviceToolkit.WinPRT
{
    public sealed class DeviceToolkitClient : IDisposable
    {
        private bool _disposed;

        public bool RebootRequested { get; private set; }

        public void SystemReboot()
        {
            ThrowIfDisposed();
            RebootRequested = true;
            Console.WriteLine("[device-toolkit] system reboot requested");
        }

        public void CopyProvxmlFiles(string subDirectoryName)
        {
            ThrowIfDisposed();
            Console.WriteLine("[device-toolkit] copy provxml files to " + subDirectoryName + ": no OEM provisioning files on this host");
        }

        public void Dispose()
        {
            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("DeviceToolkitClient");
            }
        }
    }
}
