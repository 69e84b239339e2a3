// Stands in for the phone's native cellular component (NativeCellular.Cellcore): the device's IMEI and the
// SIM's identity. The SIM is PHONE_SIM = "MCC,MNC,MSIN" (none when unset); the IMEI is a fixed plain value.
// Initialize reports the configuration, the IMSI, the subscriber numbers and the device info as ready.
using System;

namespace NativeCellular
{
    public sealed class Cellcore
    {
        private const string Imei = "350000000000001";

        public event EventHandler<object> ConfigurationChanged;
        public event EventHandler<object> ImsiChanged;
        public event EventHandler<object> SubscriberNumbersChanged;
        public event EventHandler<object> InfoCompleted;

        public static Cellcore Factory()
        {
            return new Cellcore();
        }

        public void Initialize()
        {
            ConfigurationChanged?.Invoke(this, null);
            ImsiChanged?.Invoke(this, null);
            SubscriberNumbersChanged?.Invoke(this, null);
            InfoCompleted?.Invoke(this, null);
        }

        public void Shutdown()
        {
        }

        private static string Sim(int index)
        {
            string[] sim = (Environment.GetEnvironmentVariable("PHONE_SIM") ?? "").Split(',');
            return sim.Length > 2 && index < sim.Length ? sim[index].Trim() : null;
        }

        public string GetMCC() { return Sim(0); }

        public string GetMNC() { return Sim(1); }

        public string GetIMSI() { return Sim(2) == null ? null : Sim(0) + Sim(1) + Sim(2); }

        public string GetConfigurationAsString() { return Sim(0) == null ? null : Sim(0) + Sim(1); }

        // The line's number is not on the SIM here.
        public string GetSubscriberNumbers() { return null; }

        public string GetIMEI() { return Imei; }

        public string GetMEID() { return null; }
    }
}
