using System;
using Microsoft.Phone.Info;
using Microsoft.Devices;
using System.Xml.Linq;
using NativeLoggingProxy;

namespace Logging
{
    /// <summary>
    /// Helper Class for retrieving device information
    /// <para>
    /// This class is used to give the Native code a mechanism for retrieving the device information, including:
    /// Firware version, hardware version, Device Manufacturer, Device Name, Product type, OS version
    /// </para>
    /// </summary>
	public static class DeviceHelper
	{
        #region Private Variables

        /// <summary>
        /// Holds the product type identifier that applications using this class can set during
        /// construction.
        /// </summary>
        private static String _productType = "sync";

        #endregion

        #region Constructor

        /// <summary>
        /// Class Static Constructor
        /// <para>
        /// Registers the <see cref="GetInfoHandler"/> used to retrieve device information.
        /// </para>
        /// </summary>
        static DeviceHelper()
        {
            // Runs the first time any member of this class is touched, so the native side gets no
            // device answers until the app has used DeviceHelper, for example by calling
            // SetProductType.
            CNativeDeviceProxy.GetInfo += GetInfo;                    
        }

        #endregion

        #region Public Property Setters

        /// <summary>
        /// Sets the product/instance identifier of this Device.
        /// </summary>
        /// <param name="a_ProductType">The product type name</param>
        public static void SetProductType(String a_ProductType)
        {
           // Takes effect on the next request; a null here makes the product type request return
           // null and drops it from the emulator id.
           _productType = a_ProductType;
        }

        #endregion

        #region PAT Logging Event Handler Functions

        /// <summary>
        /// Retrieves device information from the phone based on request of specified key
        /// </summary>
        /// <param name="a_DeviceInfoKey">
        /// Specifies which device information key is to be retrieved
        /// </param>
        /// <returns>string for desired device information</returns>
        private static String GetInfo(DEVICE_INFO a_DeviceInfoKey)
        {
            // Stays null for unknown keys and for a device id the phone will not give, so the
            // native side must accept a null answer.
            String l_Info = null;

            switch (a_DeviceInfoKey)
            {
                case DEVICE_INFO.DEVINFO_FIRMVERSION:
                    l_Info = DeviceStatus.DeviceFirmwareVersion;
                    break;
                case DEVICE_INFO.DEVINFO_HARDVERSION:
                    l_Info = DeviceStatus.DeviceHardwareVersion;
                    break;
                case DEVICE_INFO.DEVINFO_MANUFACTURER:
                    l_Info = DeviceStatus.DeviceManufacturer;
                    break;
                case DEVICE_INFO.DEVINFO_MODEL:
                    l_Info = DeviceStatus.DeviceName;
                    break;
                case DEVICE_INFO.DEVINFO_PRODTYPE:
                    l_Info = _productType;
                    break;

                // OS Major
                case DEVICE_INFO.DEVINFO_OS_MAJOR:
                    // Only the major part goes back, e.g. an OS version of 8.0.10211 returns "8".
                    OperatingSystem l_OSVer = System.Environment.OSVersion;
                    l_Info = Convert.ToString(l_OSVer.Version.Major);
                    break;

                // OS Minor
                case DEVICE_INFO.DEVINFO_OS_MINOR:
                    OperatingSystem l_OSVer2 = System.Environment.OSVersion;
                    l_Info = Convert.ToString(l_OSVer2.Version.Minor);
                    break;

                case DEVICE_INFO.DEVINFO_DEVICE_ID:

                    // Emulator
                    if (Microsoft.Devices.Environment.DeviceType == DeviceType.Emulator)
                    {
                        System.Text.StringBuilder l_DeviceId = new System.Text.StringBuilder();
                        l_DeviceId.Append(DeviceStatus.DeviceManufacturer);
                        l_DeviceId.Append(".");
                        l_DeviceId.Append(DeviceStatus.DeviceName);
                        l_DeviceId.Append(".");
                        l_DeviceId.Append(_productType);
                        l_Info = l_DeviceId.ToString();
                    }
                    // Real Device
                    else
                    {
                        
                        Object l_Value;
                        Byte[] l_bValue = null;
                        // TryGetValue returns false when the app lacks the capability for this
                        // property, leaving the result null rather than throwing.
                        if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out l_Value))
                        {
                            l_bValue = (byte[])l_Value;
                            // The raw id is binary, so it is Base64 encoded to pass as text.
                            l_Info = Convert.ToBase64String(l_bValue);
                        }
                    }

                    break;
                case DEVICE_INFO.DEVINFO_APP_VERSION:
                    // The manifest is loaded from the app package on every request; a missing App
                    // element or Version attribute throws out of this handler.
                    XDocument l_WMAppManifest = XDocument.Load("WMAppManifest.xml");
                    l_Info = l_WMAppManifest.Root.Element("App").Attribute("Version").Value;
                    break;
                default:
                    break;
            }

            return l_Info;
        }

        #endregion
    }
}
