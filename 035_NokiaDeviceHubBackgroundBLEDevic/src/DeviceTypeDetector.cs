using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;


namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Bluetooth LE implementation of device type detector.
    /// 
    /// It works as follows:
    /// 
    /// - It gets a list of <c>IDetectionEntry</c> which contains inspected devices addresses with 
    ///   some additional properties. Detected devices must preserve the content of the initial
    ///   given property bag.
    /// 
    /// - It tries (try-catch) to create a BLE Device with method <c>IDeviceCreator:GetDevice</c> implementation.
    /// 
    /// - If a BLE device is obtained (else it continues inspection)
    /// 
    /// - Method <c>IDeviceTypeInspector.InspectType</c> is invoked for a sorted (preferred) instances 
    ///    of particular device types.
    /// 
    /// - If any type of a device implementation instance is found, it is reported in its particular
    ///   instance of <c>IDeviceTypeDetectionResult</c>.
    /// 
    /// - It is assumed that after particular device is found, no more inspectors are to be tried.
    ///   
    /// - Method <c>IDeviceTypeDetectionCompletedCallback.DetectionCompleted</c> method
    ///   must be called when all the devices from the initial device infos are inspected.
    /// </summary>
    internal sealed class DeviceTypeDetector : IDeviceTypeDetector
    {
        private IDeviceTypeDetectionCompletedCallback completedCallback;
        private List<IDeviceTypeInspector> inspectors;
        private IDeviceCreator deviceCreator;

        /// <summary>
        /// The inspector order from the factory decides precedence.
        /// </summary>
        internal DeviceTypeDetector(List<IDeviceTypeInspector> inspectors, IDeviceCreator deviceCreator)
        {
            this.inspectors = inspectors;
            this.deviceCreator = deviceCreator;
        }

        /// <summary>
        /// Returns once DetectDevicesAsync hits its first await; the callback runs later, possibly
        /// after this method has returned.
        /// </summary>
        public void DetectDevices(IList<IDetectionEntry> devices, IDeviceTypeDetectionCompletedCallback completedCallback)
        {
            Logger.Info("DetectDevices start");
            // Stored before the async run starts; the run copies it before its first await, so a
            // later call does not change the callback an earlier run reports to.
            this.completedCallback = completedCallback;
            DetectDevicesAsync(devices);
            Logger.Info("DetectDevices end");

        }

        /// <summary>
        /// Async void, so the caller cannot await it; completion is reported only through the
        /// callback.
        /// </summary>
        private async void DetectDevicesAsync(IList<IDetectionEntry> devices)
        {
            Logger.Info("DetectDevicesAsync start");
            IDeviceTypeDetectionCompletedCallback callback = this.completedCallback;
            // Counts entries with a match; zero means no supported device was found.
            var found = 0;

            try
            {
                // Iterate over device infos
                Logger.Info("Looping device info");
                // With an empty list the loop is skipped and the callback reports false.
                foreach (var entry in devices)
                {
                    try
                    {
                        Logger.Info("Trying to get a ble device");
                        // Blocks while the device lookup runs; null means it was not created.
                        var device = this.deviceCreator.GetDevice(entry.Address);
                        if (device == null)
                        {
                            Logger.Info("Not a BLE device, continuing");
                            continue;
                        }

                        Logger.Info("BLE device found, inspecting");

                        // Invoke particular device type detectors
                        foreach (var inspector in this.inspectors)
                        {
                            // Null means this inspector did not recognise the device.
                            var type = await inspector.InspectType(device);
                            if (type != null)
                            {
                                Logger.Info("Device found");
                                found++;
                                // Only matched entries are changed; the others keep their original
                                // properties.
                                entry.Type = type.Type;
                                entry.Detected = true;

                                // Map additional properties. They are its content also as
                                // for others typy of devices available in Classic BT profile
                                foreach (var prop in type.Properties)
                                {
                                    // Dictionary-style Add can throw on a duplicate key; the
                                    // per-entry catch then skips the rest of that entry.
                                    entry.Properties.Add(prop.Key, prop.Value);
                                }
                                // Stops after the first matching inspector.
                                break;
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

            Logger.Info("DetectDevicesAsync end");
            // Always reached, even after errors, so the callback fires exactly once per run.
            callback.DetectionCompleted(found > 0);
        }
    }
}
