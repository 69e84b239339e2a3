// 034 with 072: the account's text in the phone's shared storage (encrypted for this device), and the device facts
// that the account service is given (PHONE_SIM = "MCC,MNC,MSIN" is the phone's SIM).
using System;
using Nokia.Device.Utilities.Core;
using Nokia.Device.Utilities.Data;
using Nokia.Noa.Storage;

namespace LibrariesExample
{
    internal static class Account
    {
        public static int Run(string[] args)
        {
            using (IStorage store = StorageFactory.SharedStore())
            {
                if (args.Length > 1)
                    store.Write(args[0], args[1]);
                Console.WriteLine(args[0] + ": " + (store.StoreExists(args[0]) ? "\"" + store.Read(args[0]) + "\"" : "not stored"));
            }
            using (var device = new DeviceManager())
            {
                SimData sim = device.GetActiveSimDetails();
                Console.WriteLine("Device: " + device.GetDeviceDetails().UniqueDeviceSerialNumber);
                Console.WriteLine("SIM: " + (sim != null && sim.HasValidData() ? sim.MCC + "/" + sim.MNC + ", country " + sim.CountryCode : "none"));
                Console.WriteLine("Country code of the phone's language: " + device.GenerateMCCFromDeviceCulture());
            }
            return 0;
        }
    }
}
