/*
 * Sets up the shared API client and, for background runs, registers a configurator that stamps
 * request objects with device, culture, region and app details. InitApi first builds the client.
 * Unless called from the app, it then reads the device id and screen size once and hands a lambda
 * to RequestBaseV3 that fills those values in each time the configurator runs. The lambda reads
 * the static CountryCode, CurrentCulture, CurrentUICulture and Region when it runs, so
 * UpdateRequestConfig can be called before or after InitApi. Nearly every failure is caught and
 * swallowed, leaving a field unset or at a fallback value.
 */
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.PartialClasses;
using DraneNo.WindowsPhone8.Model.REST;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Raldavan.Common.IO;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public class InitializationManager
    {
        /// <summary>
        /// Assigned only by InitApi; stays null until InitApi first succeeds in building the
        /// client.
        /// </summary>
        public static DraneNoAPIV3 Api { get; set; }


        #region Request Config

        /// <summary>
        /// Get the country code from settings, or geoinfoservice
        /// </summary>
        public static string CountryCode { get; private set; }

        /// <summary>
        /// Get the current culture, according to the current thread
        /// </summary>
        public static string CurrentCulture { get; private set; }

        /// <summary>
        /// Get the current dispaly culture, accoring to the current thread
        /// </summary>
        public static string CurrentUICulture { get; private set; }

        /// <summary>
        /// Get the current region
        /// </summary>
        public static VellaNexRegion Region { get; private set; }

        /// <summary>
        /// When initializedFromApp is true, only Api is replaced; no device data is read and no
        /// request configurator is registered.
        /// </summary>
        public static void InitApi(
            bool initializedFromApp,
            EventHandler<NetworkNotificationEventArgs> networkNotificationChanged = null)
        {
            // Outer catch swallows everything, so if client construction throws, Api keeps
            // whatever value it held before.
            try
            {
                // The setting DRANENO_API_URL (e.g. http://127.0.0.1:5410/APIv3/) stands for the service's address.
                WebAPI api = new WebAPI(
                    baseUrl: Environment.GetEnvironmentVariable("DRANENO_API_URL") ?? "https://api.service.example:444/APIv3/",
                    timeoutInSeconds: 60);

                Api = new DraneNoAPIV3(api);
                if (initializedFromApp)
                    return;


                // Stays empty if the property is missing or not a byte array; a null result makes
                // ToBase64String throw, which the empty catch absorbs.
                string deviceId = String.Empty;
                try
                {
                    byte[] uniqueDeviceIdBytes =
                        (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");

                    deviceId = Convert.ToBase64String(uniqueDeviceIdBytes);
                }
                catch { /* Invalid Device ID */}

                // Zero is kept if the dispatcher read fails or has not finished; the configurator
                // lambda below captures these locals, so it sees whatever values exist when a
                // request is configured.
                int screenPixelHeight = 0;
                int screenPixelWidth = 0;
                try
                {
                    // The host content is read inside the RunAndWaitAsync callback, and this event
                    // lets the calling thread block until that callback ends.
                    ManualResetEvent mre = new ManualResetEvent(false);
                    DispatcherHelper.RunAndWaitAsync(() =>
                    {
                        try
                        {
                            try
                            {
                                double actualHeight =
                                    System.Windows.Application.Current.Host.Content.ActualHeight;
                                double actualWidth =
                                    System.Windows.Application.Current.Host.Content.ActualWidth;
                                int scale = System.Windows.Application.Current.Host.Content.ScaleFactor;

                                // ScaleFactor is a percentage, so a logical 480 x 800 content at
                                // scale 150 gives 720 x 1200 pixels; the int cast truncates any
                                // fraction.
                                screenPixelHeight = (int)(actualHeight * ((double)scale / 100.0));
                                screenPixelWidth = (int)(actualWidth * ((double)scale / 100.0));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        finally
                        {
                            // Set in finally so the waiting thread is released even if reading the
                            // host content throws.
                            mre.Set();
                        }
                    });
                    // Waits at most five seconds; on timeout the method goes on with zero sizes,
                    // and a late callback can still update the captured locals afterwards.
                    mre.WaitOne(TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {
                }


                // The lambda runs once per configured request, so the manifest is parsed and
                // network and settings values are read again each time, not cached.
                RequestBaseV3.
                    SetRequestConfigurator<RequestBaseV3>((r) =>
                    {
                        // Static values are read when the lambda runs, not when it is registered,
                        // so later UpdateRequestConfig calls affect later requests.
                        r.CountryCode = CountryCode;
                        r.CurrentUICulture = CurrentUICulture;
                        r.CurrentCulture = CurrentCulture;
                        r.Region = Region;

                        r.DeviceId = deviceId;
                        r.Format = DataFormat.Json;
                        r.SchemaVersion = 8;
                        r.Compressed = false;
                        r.Format = DataFormat.Json;

                        r.Platform = EnumPlatform.WP8;
                        r.SchemaVersion = 1;

                        try
                        {
                            // Gets null when the platform reports a type the mapping does not
                            // list.
                            r.NetworkInterfaceType =
                                GetNetworkInterFaceType(NetworkInterface.NetworkInterfaceType);
                        }
                        catch
                        {
                        }


                        try
                        {
                            r.ScreenPixelHeight = screenPixelHeight;
                            r.ScreenPixelWidth = screenPixelWidth;
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            // Reads the stored "previewmode" setting, falling back to false when
                            // it is absent.
                            r.PreviewMode =
                                StorageHelper.GetValueOrDefaultFromSettings("previewmode", false);
                        }
                        catch
                        {
                        }


                        r.OsVersion = Environment.OSVersion.Version.ToString();
                        try
                        {
                            r.OsVersion = r.OsVersion.Substring(0, r.OsVersion.IndexOf(".", 2)) +
                                          ".0.0";
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            // Reads the App element's Version attribute from the packaged
                            // manifest; a missing file, element or attribute falls to the catch.
                            string assemblyVersion = XDocument.Load("WMAppManifest.xml")
                                .Root.Element("App")
                                .Attribute("Version")
                                .Value;
                                

                            r.ClientVersion = assemblyVersion;
                        }
                        catch
                        {
                            // Fallback version sent whenever the manifest cannot be read.
                            r.ClientVersion = "1.1.9.0";
                        }

                        try
                        {
                            string guidStr = XDocument.Load("WMAppManifest.xml")
                                .Root.Element("App")
                                .Attribute("ProductID")
                                .Value;

                            // Curly braces are stripped before the Guid is built from the
                            // ProductID attribute.
                            guidStr = guidStr.Replace("{", "");
                            guidStr = guidStr.Replace("}","");
                            r.ClientAppId = new Guid(guidStr);
                        }
                        catch
                        {
                            // Any failure reading or parsing the product id sends an all-zero
                            // Guid.
                            r.ClientAppId = Guid.Empty;
                        }


                        try
                        {
                            // DeviceType keeps its previous value if the property is unavailable
                            // or not a string.
                            r.DeviceType = (string)DeviceExtendedProperties.GetValue("DeviceName");
                        }
                        catch { }
                    }
                    );

            }
            catch
            {

            }
        }

        /// <summary>
        /// Maps each listed platform network type to the enum value of the same name; any value not
        /// listed returns null rather than throwing.
        /// </summary>
        private static EnumNetworkInterfaceType? GetNetworkInterFaceType(NetworkInterfaceType networkInterfaceType)
        {
            switch (networkInterfaceType)
            {
                case NetworkInterfaceType.None:
                    return EnumNetworkInterfaceType.None;
                case NetworkInterfaceType.Unknown:
                    return EnumNetworkInterfaceType.Unknown;
                case NetworkInterfaceType.Ethernet:
                    return EnumNetworkInterfaceType.Ethernet;
                case NetworkInterfaceType.TokenRing:
                    return EnumNetworkInterfaceType.TokenRing;
                case NetworkInterfaceType.Fddi:
                    return EnumNetworkInterfaceType.Fddi;
                case NetworkInterfaceType.BasicIsdn:
                    return EnumNetworkInterfaceType.BasicIsdn;
                case NetworkInterfaceType.PrimaryIsdn:
                    return EnumNetworkInterfaceType.PrimaryIsdn;
                case NetworkInterfaceType.Ppp:
                    return EnumNetworkInterfaceType.Ppp;
                case NetworkInterfaceType.Loopback:
                    return EnumNetworkInterfaceType.Loopback;
                case NetworkInterfaceType.Ethernet3Megabit:
                    return EnumNetworkInterfaceType.Ethernet3Megabit;
                case NetworkInterfaceType.Slip:
                    return EnumNetworkInterfaceType.Slip;
                case NetworkInterfaceType.Atm:
                    return EnumNetworkInterfaceType.Atm;
                case NetworkInterfaceType.GenericModem:
                    return EnumNetworkInterfaceType.GenericModem;
                case NetworkInterfaceType.FastEthernetT:
                    return EnumNetworkInterfaceType.FastEthernetT;
                case NetworkInterfaceType.Isdn:
                    return EnumNetworkInterfaceType.Isdn;
                case NetworkInterfaceType.FastEthernetFx:
                    return EnumNetworkInterfaceType.FastEthernetFx;
                case NetworkInterfaceType.Wireless80211:
                    return EnumNetworkInterfaceType.Wireless80211;
                case NetworkInterfaceType.AsymmetricDsl:
                    return EnumNetworkInterfaceType.AsymmetricDsl;
                case NetworkInterfaceType.RateAdaptDsl:
                    return EnumNetworkInterfaceType.RateAdaptDsl;
                case NetworkInterfaceType.SymmetricDsl:
                    return EnumNetworkInterfaceType.SymmetricDsl;
                case NetworkInterfaceType.VeryHighSpeedDsl:
                    return EnumNetworkInterfaceType.VeryHighSpeedDsl;
                case NetworkInterfaceType.GigabitEthernet:
                    return EnumNetworkInterfaceType.GigabitEthernet;
                case NetworkInterfaceType.HighPerformanceSerialBus:
                    return EnumNetworkInterfaceType.HighPerformanceSerialBus;
                case NetworkInterfaceType.IPOverAtm:
                    return EnumNetworkInterfaceType.IPOverAtm;
                case NetworkInterfaceType.MultiRateSymmetricDsl:
                    return EnumNetworkInterfaceType.MultiRateSymmetricDsl;
                case NetworkInterfaceType.Tunnel:
                    return EnumNetworkInterfaceType.Tunnel;
                case NetworkInterfaceType.MobileBroadbandGsm:
                    return EnumNetworkInterfaceType.MobileBroadbandGsm;
                case NetworkInterfaceType.MobileBroadbandCdma:
                    return EnumNetworkInterfaceType.MobileBroadbandCdma;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the static values the request configurator reads. For the China region the country
        /// and culture are fixed while the UI culture still comes from the current thread; every
        /// other region takes the country from GeoIdManager and both cultures from the current
        /// thread, and is stored as Global.
        /// </summary>
        public static void UpdateRequestConfig(VellaNexRegion region)
        {
            try
            {
                if (region == VellaNexRegion.China)
                {
                    CountryCode = "CN";
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture.ToString();
                    CurrentCulture = "zh-CN";
                    Region = VellaNexRegion.China;
                }
                else
                {
                    // updateIfExpired is false, so a stored region is used even when expired; if
                    // GetRegion throws, the catch leaves all four properties at their previous
                    // values.
                    CountryCode = GeoIdManager.Current.GetRegion(updateIfExpired: false);
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture.ToString();
                    CurrentCulture = Thread.CurrentThread.CurrentCulture.ToString();
                    Region = VellaNexRegion.Global;
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
