/*
 * Works out once, in the static constructor, whether the device's application working-set limit is
 * below 90 MB, and exposes the answer as IsLowMemDevice.
 */
using System;
using Microsoft.Phone.Info;


namespace velneNex.Umbrella.Phone.Utilities
{
    public static class MemoryHelper
    {
        private const long ApplicationLimitForLowMemoryDevice = 90 * 1024 * 1024; // 94,371,840 bytes

        public static bool IsLowMemDevice { get; private set; }

        static MemoryHelper()
        {

            try
            {
                // A null value or an ArgumentOutOfRangeException both count as not low-memory; a
                // limit of exactly 94,371,840 bytes also gives false because the comparison is
                // strict.
                var deviceTotalMemory = DeviceExtendedProperties.GetValue("ApplicationWorkingSetLimit");

                if (deviceTotalMemory == null)
                {
                    IsLowMemDevice = false;
                    return;
                }

                var deviceTotalMemoryLong = (long)deviceTotalMemory;

                IsLowMemDevice = deviceTotalMemoryLong < ApplicationLimitForLowMemoryDevice;
            }
            catch (ArgumentOutOfRangeException)
            {
                IsLowMemDevice = false;
            }
        }


    }
}
