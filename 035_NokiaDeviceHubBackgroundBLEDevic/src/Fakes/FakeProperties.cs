/*
 * An in-memory IProperties backed by a public dictionary, so tests can seed or inspect values
 * directly.
 */
using System.Collections.Generic;

namespace Nokia.DeviceHub.BackgroundBLEDevices.Fakes
{
    class FakeProperties : IProperties
    {
        public Dictionary<string, string> FakeProps = new Dictionary<string, string>();

        public IDeviceProperty GetProperty(string key)
        {
            if (FakeProps.ContainsKey(key))
                return new DeviceProperty2(key, FakeProps[key]);
            // A missing key yields a property with empty key and value rather than null, so
            // callers never need a null check.
            return new DeviceProperty2("", "");
        }

        public void SetProperty(IDeviceProperty prop)
        {
            if (FakeProps.ContainsKey(prop.Key))
                FakeProps[prop.Key] = prop.Value;
            else
                FakeProps.Add(prop.Key, prop.Value);
        }
    }
}
