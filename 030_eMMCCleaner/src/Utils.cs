/*
 * Static helpers that the pages call for storage figures, formatting, device traits and fixed
 * paths. Each disk-space method queries volumes through the shared RPCeMMCCleaner component and
 * sums or subtracts its two out values. If a query throws, the method logs the exception and
 * returns whatever it had added up so far. BytesToSuitableDataUnit turns those byte counts into
 * localized strings. SD presence, service version, OS build, screen resolution and font size are
 * computed on first read and then kept in static fields for the rest of the process. The theme
 * check reads resources every time.
 */
using Nokia.Analytics;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace eMMCCleaner
{
    // Quick fun Utils class for everything that's useful and doesn't have other sensible place to live
    internal static class Utils
    {
        /// <summary>
        /// Must be assigned before any disk or SD query runs. If it is null, the disk methods catch
        /// the resulting exception and return 0. IsSDCardAvailable has no handler, so there the
        /// exception reaches its caller.
        /// </summary>
        internal static RPCeMMCCleaner.WindowsPhoneRuntimeComponent RPCeMMCCleaner;

        private const string EMMC_DATA_PATH = @"C:/Data/SharedData/OEM/Public/emmcdata/";
        private const string SUMMARY_FILE_BASE = "emmccleaner"; // Full file name includes scanner version appended to base and .xml extension
        private const string SUMMARY_FILE_EXTENSION = ".xml";

        /// <summary>
        /// ServiceVersion2 only checks whether this directory exists; nothing inside it is read
        /// here.
        /// </summary>
        private const string SERVICE_VERSION_2_PATH = @"C:/Data/SharedData/OEM/Public/emmccleaner/2.0";

        // Constants
        internal const double DIVISOR = 1024.0; // 1024 instead of 1000 on purpose
        internal const int DEFAULT_WAIT = 200; // When nothing better is known, use this length sleep
        internal const string INDETERMINATE_VALUE = "...";
        internal const string MAPS_STORAGE_LOCATION_REG_PATH = "\\Registry\\Machine\\System\\Maps\\Storage";
        internal const string MAPS_STORAGE_LOCATION_REG_KEY = "UseExternalStorage";
        internal const string ALTERNATE_SUMMARY_REG_KEY = "Software\\OEM\\Nokia\\eMMCCleaner\\3.0";
        internal const string ALTERNATE_SUMMARY_FILE_PATH_REG_VALUE = "Alternate";
        /// <summary>
        /// Built at compile time from the folder, base name and extension, so it resolves to
        /// emmccleaner.xml inside EMMC_DATA_PATH. The fixed variant below inserts _fixed before the
        /// extension.
        /// </summary>
        internal const string MEMORY_REPORT_FILE = EMMC_DATA_PATH + SUMMARY_FILE_BASE + SUMMARY_FILE_EXTENSION;
        internal const string FIXED_MEMORY_REPORT_FILE = EMMC_DATA_PATH + SUMMARY_FILE_BASE + "_fixed" + SUMMARY_FILE_EXTENSION;

        // We cache these
        private static string _appVersion = null;
        /// <summary>
        /// Null means not yet computed. Each property fills its field on first read and returns the
        /// stored value afterwards, so a later change in the same process, such as inserting an SD
        /// card, is not seen.
        /// </summary>
        private static bool? _isSDCardAvailable = null;
        private static bool? _serviceVersion2 = null;
        private static bool? _isGDR1 = null;
        private static bool? _isHiRes = null;

        // Gets total bytes (space used + unused, excludes protected system space) available
        internal static ulong GetDiskTotalSpace()
        {
            // Volumes are added one at a time, so if a later query throws, the sum of the volumes
            // already read is returned. A failure on the first query leaves 0.
            ulong totalBytes = 0;
            try
            {
                ulong freeSize, freeSizeTotal;

                // c:
                RPCeMMCCleaner.DiskFreeSpace("c:/", out freeSize, out freeSizeTotal);
                // Only the first out value of each volume is summed here. When every call
                // succeeds, the result equals GetDiskSystemSpace plus the first value for c:/data.
                totalBytes = freeSize;

                // c:/data
                RPCeMMCCleaner.DiskFreeSpace("c:/data", out freeSize, out freeSizeTotal);
                totalBytes += freeSize;

                Debug.WriteLine("Get Drive:/data size: " + totalBytes.ToString());

                // other
                RPCeMMCCleaner.DiskFreeSpace("c:/DPP", out freeSize, out freeSizeTotal);
                totalBytes += freeSize;

                RPCeMMCCleaner.DiskFreeSpace("c:/EFIESP", out freeSize, out freeSizeTotal);
                totalBytes += freeSize;

                RPCeMMCCleaner.DiskFreeSpace("c:/MMOS", out freeSize, out freeSizeTotal);
                totalBytes += freeSize;
            }
            catch (Exception ex)
            {
                NACUtils.LogErrorEvent("GetDiskTotalSpace failed: " + ex.ToString());
            }

            Debug.WriteLine("Get GetDiskTotalSpace size: " + totalBytes.ToString());
            return totalBytes;
        }

        // Gets used bytes (allocated to files, excludes protected system space) plus system space unavailable to phone
        internal static ulong GetDiskUsedSpace()
        {
            ulong usedSpace = 0;
            try
            {
                ulong freeSize, freeSizeTotal;

                // c:
                RPCeMMCCleaner.DiskFreeSpace("c:/", out freeSize, out freeSizeTotal);
                usedSpace = freeSize;

                // c:/data
                RPCeMMCCleaner.DiskFreeSpace("c:/data", out freeSize, out freeSizeTotal);
                // Unlike the other volumes, c:/data contributes its first out value minus its
                // second. That is the same figure GetDiskDataUsedSpace returns, so this total is
                // GetDiskSystemSpace plus GetDiskDataUsedSpace.
                usedSpace += freeSize - freeSizeTotal;

                Debug.WriteLine("Get Drive:/data usedSpace: " + usedSpace.ToString());

                // other
                RPCeMMCCleaner.DiskFreeSpace("c:/DPP", out freeSize, out freeSizeTotal);
                usedSpace += freeSize;

                RPCeMMCCleaner.DiskFreeSpace("c:/EFIESP", out freeSize, out freeSizeTotal);
                usedSpace += freeSize;

                RPCeMMCCleaner.DiskFreeSpace("c:/MMOS", out freeSize, out freeSizeTotal);
                usedSpace += freeSize;
            }
            catch (Exception ex)
            {
                NACUtils.LogErrorEvent("GetDiskUsedSpace failed: " + ex.ToString());
            }

            Debug.WriteLine("Get GetDiskUsedSpace: " + usedSpace.ToString());
            return usedSpace;
        }

        /// <summary>
        /// Returns only the c:/data figure, the first out value minus the second; it stays 0 if the
        /// query throws.
        /// </summary>
        internal static ulong GetDiskDataUsedSpace()
        {
            ulong usedSpace = 0;
            try
            {
                ulong freeSize, freeSizeTotal;

                // c:/data
                RPCeMMCCleaner.DiskFreeSpace("c:/data", out freeSize, out freeSizeTotal);
                usedSpace = freeSize - freeSizeTotal;

                Debug.WriteLine("Get Drive:/data usedSpace: " + usedSpace.ToString());
            }
            catch (Exception ex)
            {
                NACUtils.LogErrorEvent("GetDiskDataUsedSpace failed: " + ex.ToString());
            }

            Debug.WriteLine("Get GetDiskDataUsedSpace: " + usedSpace.ToString());
            return usedSpace;
        }


        /// <summary>
        /// Sums the first out value of c:/, c:/DPP, c:/EFIESP and c:/MMOS. These are the same
        /// volumes that GetDiskTotalSpace and GetDiskUsedSpace add on top of c:/data.
        /// </summary>
        internal static ulong GetDiskSystemSpace()
        {
            ulong systemSpace = 0;
            try
            {
                ulong freeSize, freeSizeTotal;

                // c:
                RPCeMMCCleaner.DiskFreeSpace("c:/", out freeSize, out freeSizeTotal);
                systemSpace = freeSize;

                // other
                RPCeMMCCleaner.DiskFreeSpace("c:/DPP", out freeSize, out freeSizeTotal);
                systemSpace += freeSize;

                RPCeMMCCleaner.DiskFreeSpace("c:/EFIESP", out freeSize, out freeSizeTotal);
                systemSpace += freeSize;

                RPCeMMCCleaner.DiskFreeSpace("c:/MMOS", out freeSize, out freeSizeTotal);
                systemSpace += freeSize;
            }
            catch (Exception ex)
            {
                NACUtils.LogErrorEvent("GetDiskSystemSpace failed: " + ex.ToString());
            }

            Debug.WriteLine("Get GetDiskSystemSpace: " + systemSpace.ToString());
            return systemSpace;
        }

        // Gets unused bytes
        internal static ulong GetDiskFreeSpace()
        {
            ulong freeSpace = 0;
            try
            {
                ulong unused, freeSize;

                // c:/data
                RPCeMMCCleaner.DiskFreeSpace("c:/data", out unused, out freeSize);
                freeSpace = freeSize;
            }
            catch (Exception ex)
            {
                NACUtils.LogErrorEvent("GetDiskFreeSpace failed: " + ex.ToString());
            }

            Debug.WriteLine("Get Free Space: " + freeSpace.ToString());
            return freeSpace;
        }

        /// <summary>
        /// Same pattern as GetDiskFreeSpace, reading the second out value for d:/.
        /// </summary>
        internal static ulong GetSDCardFreeSpace()
        {
            ulong freeSpace = 0;
            try
            {
                ulong unused, freeSize;

                // d: (sdcard)
                RPCeMMCCleaner.DiskFreeSpace("d:/", out unused, out freeSize);
                freeSpace = freeSize;
            }
            catch (Exception ex)
            {
                NACUtils.LogErrorEvent("GetSDCardFreeSpace failed: " + ex.ToString());
            }

            Debug.WriteLine("Get SdCard Free Space: " + freeSpace.ToString());
            return freeSpace;
        }

        // Gets application version
        internal static string GetAppVersion()
        {
            if (string.IsNullOrWhiteSpace(_appVersion))
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyName name = asm.GetName();
                _appVersion = name.Version.ToString();
            }
            return _appVersion;
        }

        // Convert bytes value to suitable data unit
        internal static string BytesToSuitableDataUnit(ulong bytes)
        {
            // All three units are computed up front. The chain below picks the largest unit whose
            // value is at least 1, and values under 10 keep one decimal. For 5,000,000 bytes,
            // megabytes is about 4.77, so the MB text shows 4.8; 52,428,800 bytes is exactly 50 MB
            // and shows 50.
            double kilobytes = (double)bytes / Utils.DIVISOR;
            double megabytes = (double)bytes / Utils.DIVISOR / Utils.DIVISOR;
            double gigabytes = (double)bytes / Utils.DIVISOR / Utils.DIVISOR / Utils.DIVISOR;

            // 0 bytes falls into the KB branch and formats as 0. Exactly 1,048,576 bytes gives
            // megabytes of 1 and moves to the MB branch.
            if (megabytes < 1)
            {
                if (kilobytes < 10)
                {
                    // Math.Round with a digit count rounds half to even by default, so a value
                    // such as 2.25 can format as 2.2.
                    return String.Format(eMMCCleaner.L10n.Resx.AppResources.NLStorageCheckUnitsKBText, Math.Round(kilobytes, 1));
                }
                else
                {
                    return String.Format(eMMCCleaner.L10n.Resx.AppResources.NLStorageCheckUnitsKBText, Math.Round(kilobytes, 0));
                }
            }
            else
            if (gigabytes < 1)
            {
                if (megabytes < 10)
                {
                    return String.Format(eMMCCleaner.L10n.Resx.AppResources.NLStorageCheckUnitsMBText, Math.Round(megabytes, 1));
                }
                else
                {
                    return String.Format(eMMCCleaner.L10n.Resx.AppResources.NLStorageCheckUnitsMBText, Math.Round(megabytes, 0));
                }
            }
            else
            {
                if (gigabytes < 10)
                {
                    return String.Format(eMMCCleaner.L10n.Resx.AppResources.NLStorageCheckUnitsGBText, Math.Round(gigabytes, 1));
                }
                else
                {
                    return String.Format(eMMCCleaner.L10n.Resx.AppResources.NLStorageCheckUnitsGBText, Math.Round(gigabytes, 0));
                }
            }
        }

        internal static bool IsSDCardAvailable
        {
            get
            {
                // Cache it
                if (!_isSDCardAvailable.HasValue)
                {
                    ulong unused_1, unused_2;
                    uint hResult = Utils.RPCeMMCCleaner.DiskFreeSpace("d:/", out unused_1, out unused_2); // If success, SD present
                    // The SD card counts as present only when the call returns 0 and its first out
                    // value is above 0; any other result caches false.
                    if (hResult == 0 && unused_1 > 0)
                    {
                        _isSDCardAvailable = true;
                    }
                    else
                    {
                        _isSDCardAvailable = false;
                    }
                }

                // Return cached value
                return _isSDCardAvailable.Value;
            }
        }

        internal static bool ShowMapsStorageLocationSwitcher
        {
            get
            {
                return false;
            }
        }

        internal static bool ServiceVersion2
        {
            get
            {
                if (!_serviceVersion2.HasValue)
                {
                    _serviceVersion2 = Directory.Exists(SERVICE_VERSION_2_PATH);
                }

                return _serviceVersion2.Value;
            }
        }
        
        internal static bool IsGDR1
        {
            get
            {
                // Cache it
                if (!_isGDR1.HasValue)
                {
                    int isGDR1;
                    // True only for major version 8, minor 0 and build at most 10211. For example,
                    // 8.0.10212 or any 8.1 version gives false.
                    if ((Environment.OSVersion.Version.Major == 8 && Environment.OSVersion.Version.Minor == 0 && Environment.OSVersion.Version.Build <= 10211)) { isGDR1 = 1; } else { isGDR1 = 0; }
                    Debug.WriteLine("eMMC OS Version: " + Environment.OSVersion.Version.ToString());
                    _isGDR1 = (isGDR1 == 1) ? true : false;
                }
                
                // Return cached value
                return _isGDR1.Value;
            }
        }
        
        internal static bool IsLightTheme
        {
            get
            {
                // Not cached: reads the PhoneBackgroundColor resource on every call and treats
                // only exact white as the light theme.
                if ((Color)Application.Current.Resources["PhoneBackgroundColor"] == Colors.White)
                {
                    // Light
                    return true;
                }
                else
                {
                    // Dark
                    return false;
                }
            }
        }

        internal static bool IsHiRes
        {
            get
            {
                if (!_isHiRes.HasValue)
                {
                    object resolutionValue;

                    if (Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("PhysicalScreenResolution", out resolutionValue))
                    {
                        Size resolution = (Size)resolutionValue;

                        // Only an exact 1080 by 1920 size counts. A reported 1920 by 1080, any
                        // other size, or a missing property stores false.
                        _isHiRes = (resolution == new Size(1080, 1920)) ? true : false;
                    }
                    else
                    {
                        _isHiRes = false;
                    }
                }
                return _isHiRes.Value;
            }
        }

        /// <summary>
        /// A negative value marks the size as not yet computed; the getter fills it on first read.
        /// </summary>
        private static double _normalFontSize = -1;
        internal static double NormalFontSize
        {
            get
            {
                if (_normalFontSize < 0)
                {
                    // On a hi-res screen the theme's normal size is scaled to 80 percent, so 20
                    // becomes 16; on other screens the resource value is used unchanged.
                    _normalFontSize = (Utils.IsHiRes) ? 0.8 * (double)Application.Current.Resources["PhoneFontSizeNormal"] : (double)Application.Current.Resources["PhoneFontSizeNormal"];
                }
                return _normalFontSize;
            }
        }
    }
}
