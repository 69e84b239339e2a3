using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The phone's stand-in keeps one application, one dispatcher loop and one host record at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestSettings
    {
        /// <summary>Each test run keeps the phone's data folders (LocalApplicationData/PhoneApps/...) to itself.</summary>
        [ModuleInitializer]
        internal static void OwnDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "phoneapps-test-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            AppDomain.CurrentDomain.ProcessExit += delegate { try { Directory.Delete(folder, true); } catch (IOException) { } };
            // Many tests hold pool threads in waits (their servers' handlers, streams kept open); enough threads at hand
            // keep the work that other tests schedule on the pool (Rx's default scheduler) from queuing behind them.
            System.Threading.ThreadPool.SetMinThreads(64, 64);
        }
    }
}
