// The BLE accessories library as the device hub uses it: `dotnet run --project examples/DeviceHubBLE -- [PRODUCT-ID]
// [night]` pairs a stand-in accessory (a Myrsky light of the given product id, hex, default ae03) at 00:11:22:33:44:55,
// detects which product it is and prints its properties, then sends it an application notification (in night mode
// when asked), printing what is written to the accessory and the outcome.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Nokia.DeviceHub.BackgroundBLEDevices;
using Nokia.DeviceHub.BackgroundBLEDevices.Fakes;
using PhoneHostRuntime;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace DeviceHubBLE.Example
{
    public static class Program
    {
        private const string Address = "00:11:22:33:44:55";

        private sealed class Entry : IDetectionEntry
        {
            public Entry(string address) { Address = address; Properties = new Dictionary<string, string>(); }
            public string Address { get; private set; }
            public bool Detected { get; set; }
            public string Type { get; set; }
            public IDictionary<string, string> Properties { get; private set; }
        }

        private sealed class Done : IDeviceTypeDetectionCompletedCallback, INotificationCompleted
        {
            public readonly ManualResetEvent Signal = new ManualResetEvent(false);
            public bool Success;
            public void DetectionCompleted(bool success) { Success = success; Signal.Set(); }
            public void Completed(INotificationCompletedArgs e) { Success = e.Success; Signal.Set(); }
        }

        private sealed class Log : Ilog
        {
            public void Print(string str) { Console.WriteLine(str); }
        }

        public static void Main(string[] args)
        {
            uint productId = args.Length > 0 ? uint.Parse(args[0], NumberStyles.HexNumber) : 0xae03;
            bool night = args.Length > 1 && args[1] == "night";
            new LoggerBase().SetLogger(new Log());
            WindowsRecords.Recorded += (kind, text) => Console.WriteLine("[" + kind + "] " + text);
            BluetoothLEDevice.Pair(new BluetoothLEDevice(0x001122334455, new GattDeviceService(ExtendedGattServiceUuids.MyrskyService,
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyProductId, new[] { (byte)(productId >> 8), (byte)productId }),
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyLightIntensity, new byte[] { 3 }),
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyBatteryLow, new byte[] { 0 }),
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyDoubleBlink, new byte[] { 0 }))));

            DeviceFactory factory = new DeviceFactory();
            Entry entry = new Entry(Address);
            Done detection = new Done();
            factory.GetDeviceTypeDetector(factory.GetSupportedProducts()).DetectDevices(new List<IDetectionEntry> { entry }, detection);
            detection.Signal.WaitOne(TimeSpan.FromSeconds(30));
            Console.WriteLine("detected: " + detection.Success + (entry.Detected ? " " + entry.Type : ""));
            foreach (KeyValuePair<string, string> property in entry.Properties) Console.WriteLine("  " + property.Key + " = " + property.Value);
            if (!entry.Detected) return;

            FakeProperties saved = new FakeProperties();
            foreach (KeyValuePair<string, string> property in entry.Properties) saved.FakeProps[property.Key] = property.Value;
            DeviceNotificationInfo device = new DeviceNotificationInfo(Address, entry.Type, night,
                new List<INotification> { new NotificationItem(NotificationKind.ApplicationNotification, 1) }) { Properties = saved };
            Done notified = new Done();
            factory.GetNotificationDeviceManager().NotifyDevices(new List<INotificationDevice> { device }, notified);
            notified.Signal.WaitOne(TimeSpan.FromSeconds(30));
            Console.WriteLine("notified: " + notified.Success);
        }
    }
}
