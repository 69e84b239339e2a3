/*
 * Delivers notifications to a list of devices one at a time and reports one combined result. The
 * public NotifyDevices stores the callback and starts an async void run that gives control back to
 * the caller at its first await; the run resolves each address through IDeviceCreator, picks an
 * INotifier by device type, awaits it, then calls Completed.
 */
using Nokia.DeviceHub.BackgroundBLEDevices;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices;
using Windows.Foundation.Metadata;
using Windows.Storage.Streams;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [MarshalingBehaviorAttribute(MarshalingType.Agile)]
    [ThreadingAttribute(ThreadingModel.Both)]
    [VersionAttribute(0x1000000)]
    internal class NotificationDispatcher : INotificationDeviceManager
    {
        private INotificationCompleted completedCallback;
        private IDeviceCreator deviceCreator;

        internal NotificationDispatcher(IDeviceCreator deviceCreator)
        {
            this.deviceCreator = deviceCreator;
        }

        public void NotifyDevices(IList<INotificationDevice> devices, INotificationCompleted completedCallback)
        {
            // The callback is stored in a field; each run copies it before its first await,
            // so a later call does not change the callback an earlier run reports to.
            this.completedCallback = completedCallback;
            this.NotifyDevices(devices);
        }

        private async void NotifyDevices(IList<INotificationDevice> devices)
        {
            // Becomes true once any device finishes without throwing, so Success means at least
            // one delivery, not all; an empty list, or one whose entries are all skipped or throw,
            // reports false.
            bool overallsuccess = false;
            INotificationCompleted callback = this.completedCallback;
            foreach(INotificationDevice deviceInfo in devices)
            {
                // A null device or notifier skips the entry; an exception from lookup or notifying
                // is caught below and the loop moves on to the next device.
                try
                {
                    IBLEDevice device = deviceCreator.GetDevice(deviceInfo.Address);
                    if(device == null)
                    {
                        continue;
                    }
                    INotifier notifier = GetNotifier(deviceInfo.DeviceType);
                    if(notifier == null)
                    {
                        continue;
                    }
                    // Devices run in sequence: the next starts only after this task completes.
                    await notifier.NotifyDevice(device, deviceInfo);
                    overallsuccess = true;
                }
                catch
                {
                }
            }
            callback.Completed(new NotificationCompletedArgs { Success = overallsuccess });
        }

        private INotifier GetNotifier(string deviceType)
        {
            // String == is ordinal and case-sensitive, so only exactly Myrsky gets a notifier, a
            // fresh one per device.
            if(deviceType == "Myrsky")
            {
                return new MyrskyNotifier();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Shadows the public NotificationCompletedArgs inside this class, so Completed receives
        /// this private type.
        /// </summary>
        private class NotificationCompletedArgs : INotificationCompletedArgs
        {
            public bool Success
            {
                get;
                set;
            }
        }
    }
}
