using System;
using System.Collections.Generic;
using System.Threading;
using Nokia.DeviceHub.BackgroundBLEDevices;
using Nokia.DeviceHub.BackgroundBLEDevices.Fakes;
using PhoneHostRuntime;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Xunit;

namespace Tests.DeviceHubBackgroundBLEDevices
{
    public class NotificationTests
    {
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

        // A stand-in Myrsky light: its product id, light intensity and notification switches.
        private static GattCharacteristic[] Pair(ulong address, uint productId, byte intensity)
        {
            GattCharacteristic[] values =
            {
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyProductId, new[] { (byte)(productId >> 8), (byte)productId }),
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyLightIntensity, new[] { intensity }),
                new GattCharacteristic(ExtendedGattCharacteristicUuids.MyrskyDoubleBlink, new byte[] { 0 })
            };
            BluetoothLEDevice.Pair(new BluetoothLEDevice(address, new GattDeviceService(ExtendedGattServiceUuids.MyrskyService, values)));
            return values;
        }

        private static Entry Detect(string address)
        {
            DeviceFactory factory = new DeviceFactory();
            Entry entry = new Entry(address);
            Done done = new Done();
            factory.GetDeviceTypeDetector(factory.GetSupportedProducts()).DetectDevices(new List<IDetectionEntry> { entry }, done);
            Assert.True(done.Signal.WaitOne(TimeSpan.FromSeconds(30)));
            return entry;
        }

        private static bool Notify(string address, bool night, IProperties saved)
        {
            DeviceNotificationInfo device = new DeviceNotificationInfo(address, "Myrsky", night,
                new List<INotification> { new NotificationItem(NotificationKind.ApplicationNotification, 1) }) { Properties = saved };
            Done done = new Done();
            new DeviceFactory().GetNotificationDeviceManager().NotifyDevices(new List<INotificationDevice> { device }, done);
            Assert.True(done.Signal.WaitOne(TimeSpan.FromSeconds(30)));
            return done.Success;
        }

        [Fact]
        public void DetectsTheProduct_AndSendsItTheNotification()
        {
            GattCharacteristic[] light = Pair(0xA10000000001, 0xae03, 3);
            Entry entry = Detect("A1:00:00:00:00:01");
            Assert.True(entry.Detected);
            Assert.Equal("Myrsky", entry.Type);
            Assert.Equal("Green", entry.Properties["Color"]);

            FakeProperties saved = new FakeProperties();
            saved.FakeProps[ExtendedDeviceProperties.UserSetDayLightIntensityKey] = "2";
            Assert.True(Notify("A1:00:00:00:00:01", false, saved));
            Assert.Equal(new byte[] { 1 }, light[2].Value);
            Assert.Equal(new byte[] { 2 }, light[1].Value);
        }

        // The phone's store gives no property for a key that was never saved.
        private sealed class NoProperties : IProperties
        {
            public IDeviceProperty GetProperty(string key) { return null; }
            public void SetProperty(IDeviceProperty prop) { }
        }

        [Fact]
        public void DayModeWithoutASavedIntensity_SetsTheDefaultLevel()
        {
            GattCharacteristic[] light = Pair(0xA10000000005, 0xae03, 1);
            Assert.True(Notify("A1:00:00:00:00:05", false, new NoProperties()));
            Assert.Equal(new byte[] { 3 }, light[1].Value);
        }

        [Fact]
        public void NightModeTurnsTheLightOff_AndAnUnknownProductOrDeviceIsNotDetected()
        {
            GattCharacteristic[] light = Pair(0xA10000000002, 0xae03, 3);
            Assert.True(Notify("A1:00:00:00:00:02", true, new FakeProperties()));
            Assert.Equal(new byte[] { 0 }, light[1].Value);

            Pair(0xA10000000003, 0x1234, 3);
            Assert.False(Detect("A1:00:00:00:00:03").Detected);
            Assert.False(Detect("A1:00:00:00:00:04").Detected);
        }
    }
}
