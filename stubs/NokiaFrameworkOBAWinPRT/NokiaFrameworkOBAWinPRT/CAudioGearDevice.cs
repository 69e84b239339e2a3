// Stands in for the accessory framework's CAudioGearDevice: the link to an audio accessory (see Accessories). It
// connects when the accessory is connected (its "IsProtocolConnected" property is then 1); its initial parameters are its battery level, which it writes into the
// accessory's properties and reports. Commands sent to the accessory are recorded for the host to print.
using System;
using PhoneHostRuntime;

namespace NokiaFrameworkOBAWinPRT
{
    public sealed class CAudioGearDevice : IDisposable
    {
        private readonly string address;
        private readonly int deviceType;
        private readonly IGearCallbackInterface callback;

        public CAudioGearDevice(string btAddress, int deviceType, IGearCallbackInterface callback)
        {
            address = btAddress;
            this.deviceType = deviceType;
            this.callback = callback;
        }

        public void Init()
        {
        }

        public void UnInit()
        {
        }

        public void Connect()
        {
            Accessories.Device device = Accessories.Find(address);
            bool connected = device != null && device.Status == Accessories.Connected;
            if (connected) new DevPropHelper().SetIntProperty(address, "IsProtocolConnected", 1);
            callback.OnConnectStatus(address, connected ? 1 : 0);
        }

        public void SubscribeForNotifications()
        {
        }

        public void GetInitialParams()
        {
            Accessories.Device device = Accessories.Find(address);
            if (device == null) return;
            new DevPropHelper().SetIntProperty(address, "BatteryLevel", (int)device.Battery);
            callback.BatteryUpdateReceived(address, device.Battery);
        }

        public void VoicePromptsOnOff(int value) { Command("voice prompts " + value); }

        public void VoiceUiOnOff(int value) { Command("voice UI " + value); }

        public void SetMultiConnection(int value) { Command("multiconnection " + value); }

        public void RedialOnOff(int value) { Command("redial " + value); }

        public void SetVoiceLanguage(int value) { Command("voice language " + value); }

        public void SetBluetoothName(string name) { Command("name " + name); }

        public void RestoreFactorySettings() { Command("restore factory settings"); }

        public void PowerOffDevice() { Command("power off"); }

        public void ResetDevice() { Command("reset"); }

        public void Dispose()
        {
        }

        private void Command(string what)
        {
            HostRecords.Add("accessory", address + " " + what);
        }
    }
}
