// Stands in for the phone's native SenseInternalPRT.SenseInterface: the RPC interface of the motion-data (sense)
// service. Its state is the file that PHONE_SENSE names: `Enabled=0|1` (collection on or off); without the file the
// service starts off and keeps its state for the run. Switching on, off and clearing the collected data are recorded
// for the host as [sense] ...; calls return 0 on success.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhoneHostRuntime;

namespace SenseInternalPRT
{
    public sealed class SenseInterface
    {
        private static readonly Dictionary<string, string> state = new Dictionary<string, string>();
        private static string file;

        public uint InitializeRPC()
        {
            lock (state)
            {
                file = Environment.GetEnvironmentVariable("PHONE_SENSE");
                state.Clear();
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) state[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            return 0;
        }

        public void GetAPIState(out bool enabled)
        {
            lock (state) enabled = state.ContainsKey("Enabled") && state["Enabled"] == "1";
        }

        public uint SetAPIState(bool enabled)
        {
            Set("Enabled", enabled ? "1" : "0");
            HostRecords.Add("sense", "motion data collection " + (enabled ? "on" : "off"));
            return 0;
        }

        public uint ClearMotionData()
        {
            HostRecords.Add("sense", "motion data cleared");
            return 0;
        }

        private static void Set(string name, string value)
        {
            lock (state)
            {
                state[name] = value;
                if (!string.IsNullOrEmpty(file))
                    File.WriteAllLines(file, state.Select(s => s.Key + "=" + s.Value));
            }
        }
    }
}
