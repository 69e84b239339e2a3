/*
 * Runs a background agent that tracks Bluetooth accessories, stores per-device properties through
 * DevPropHelper and refreshes device tiles. The lifecycle hooks (OnBoot, the two restart hooks and
 * their ObaFwk wrappers) call StartListeners. StartListeners registers this object as a callback
 * with the service wrapper and the RPC manager, hooks power-source changes and reconciles the
 * stored devices with the currently connected list. Each Bluetooth status event from RPC is
 * handled on a new thread, where DeviceStatusChangedThread writes the status under a lock on this
 * object and hands off to the pairing, unpairing, connect or disconnect handler. A device first
 * seen in pairing state is identified by probing service support on its next connected or paired
 * event, and its type is stored as a string that later handlers read back. Connected devices of a
 * known type are kept in an address-keyed pool, which is trimmed on disconnect once it holds more
 * than two entries.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Phone.DeviceManufacturers;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using System;
using System.Reflection;
using System.Windows;
using LordaDex.Resources;
using NokiaFrameworkOBAWinPRT;

namespace LordaDex
{
    /// <summary>
    /// Implements IRpcInterfaceCallback so the RPC manager can report device status, property and
    /// version changes to this object; the same instance is also passed to the service wrapper's
    /// StartListeners.
    /// </summary>
    public class ScheduledAgent : ServiceAgent, IRpcInterfaceCallback, IDisposable
    {
        /// <summary>
        /// Identifier passed to InvokeToast when HandleFirstConnect raises the welcome toast.
        /// </summary>
        private static Guid ACC_FRAMEWORKUI_GUID = new Guid("2fa58039-a6ea-4421-b5c6-9ffac0c3ec3d");
        /// <summary>
        /// Reply from IsObaDisabled that makes StartListeners return before anything is started.
        /// </summary>
        private const int OBA_ALREADY_DISABLED = 1;
        /// <summary>
        /// CleanDevicePool does nothing while the pool holds this many entries or fewer. Above that
        /// it removes every entry whose audio is not connected, not just enough entries to get back
        /// to this size.
        /// </summary>
        private const int DEVICE_POOL_SIZE = 2;
        /// <summary>
        /// Pool keyed by the cleaned address (parentheses stripped), filled by GetGearDeviceAudio;
        /// entries are disposed and removed only in CleanDevicePool.
        /// </summary>
        private Dictionary<string, GearDeviceAudio> m_connectedDevices;
        private DevPropHelper m_propHelper;
        private ServiceWrapper m_serviceWrapper;
        private GearDeviceUtils gearDeviceUtils;
        private bool disposed;
        private RPCManagerWrapper rpcManagerWrapper;
        /// <summary>
        /// Cleaned addresses that reported BDS_PAIRING and are waiting for their next connected or
        /// paired event. The list is created only in StartListeners, so status handling depends on
        /// StartListeners having run first.
        /// </summary>
        private List<string> devicesInPairingState;
        /// <summary>
        /// Static, so it is shared by every instance in the process; the constructor uses it to
        /// subscribe the unhandled-exception handler from the first instance only.
        /// </summary>
        private static volatile bool _classInitialized;

        /// <summary>
        /// Integer status codes from DeviceStatusChanged are cast to and compared with these
        /// values, so the numbers must match what the RPC side sends.
        /// </summary>
        private enum BLUETOOTH_DEVICE_STATE
        {
            BDS_NOT_VISIBLE = 0,
            BDS_VISIBLE = 0x1,
            BDS_PAIRED = 0x2,
            BDS_PAIRING = 0x3,
            BDS_CONNECTING = 0x4,
            BDS_CONNECTED = 0x5,
            BDS_DISCONNECTING = 0x6,
            BDS_UNPAIRING = 0x7
        };


        /// <summary>
        /// Returns the version of the agent.
        /// </summary>
        /// <returns>An string value indicating the current version of the agent</returns>
        public static string Version()
        {
            Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName assemblyName = executingAssembly.GetName();
            return assemblyName.Version.ToString();
        }

        /// <summary>
        /// Returns the friendly name of the agent.
        /// </summary>
        /// <returns>An string value indicating the current friendly name of the agent</returns>
        public static string Name()
        {
            return "Accessories Agent";
        }

        /// <summary>
        /// Returns whether the agent should be shown in the Settings -> Accessories page.
        /// </summary>
        /// <returns>True if the agent should be exposed. Note, if you want to shown the agent in settings, it needs to be always TRUE, backgroundtask framework accesses this</returns>
        public static bool Shown()
        {
            return true;
        }

        /// <summary>
        /// Returns the pooled instance for the address if there is one, and then deviceType is
        /// ignored. Only a new instance is built with the given type and stored, so a device keeps
        /// the type it was first pooled with until CleanDevicePool removes it.
        /// </summary>
        private GearDeviceAudio GetGearDeviceAudio(string btAddress, int deviceType)
        {
            if (m_connectedDevices.ContainsKey(btAddress))
            {
                return m_connectedDevices[btAddress];
            }

            GearDeviceAudio gda = new GearDeviceAudio(btAddress, deviceType);
            m_connectedDevices[btAddress] = gda;
            return gda;
        }


        /// <summary>
        /// Writes the text and then memory statistics on every call. It writes nothing when no
        /// logger instance exists, and it swallows any exception, so the catch blocks that call it
        /// never fail because of logging.
        /// </summary>
        public void WriteToLog(string info)
        {
            try
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaInfo(info);
                    CEtwLogging.Instance().MemStats();
                }
            }
            catch (System.Exception)
            {
            }
        }


        // called from the RPC library. device has format (103C544F575C)
        public void DeviceStatusChanged(string device, string friendlyName, int classofdevice, int status)
        {
            // Any exception, including a failed thread start, is swallowed here so it never
            // propagates back into the RPC library. Handling is serialized by the lock in
            // DeviceStatusChangedThread, not by this method, and this method returns without
            // waiting for the worker.
            try
            {
                // Visibility events are ignored, all other events are handled in a separate thread
                if (status != (int)BLUETOOTH_DEVICE_STATE.BDS_NOT_VISIBLE && status != (int)BLUETOOTH_DEVICE_STATE.BDS_VISIBLE)
                {
                    // The struct is boxed when passed to Thread.Start(object), so the worker gets
                    // its own copy of the four values.
                    DeviceStatusThreadParameters parameters;
                    parameters.device = device;
                    parameters.friendlyName = friendlyName;
                    parameters.classofdevice = classofdevice;
                    parameters.status = status;
                    
                    System.Threading.Thread thread = new System.Threading.Thread(DeviceStatusChangedThread);
                    thread.Start(parameters);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Forwards a property change only to a device that is already in the pool; events for
        /// other addresses are dropped. The address is looked up exactly as given, without the
        /// parentheses trimming done for status events, so it matches only if it already has the
        /// cleaned form. Exceptions from SetPropertyInDevice are swallowed.
        /// </summary>
        public void DevicePropertyChanged(string wszMacAddres, string wszProperty, string wszValue)
        {
            try
            {
                if (!this.m_connectedDevices.ContainsKey(wszMacAddres))
                {
                    return;
                }

                if (this.m_connectedDevices[wszMacAddres] != null)
                {
                    this.m_connectedDevices[wszMacAddres].SetPropertyInDevice(wszProperty, wszValue);
                }
            }
            catch (System.Exception)
            {
            }
        }

        // device has the format (103C544F575C)
        // Trail and lead are present in device id. Hence this API
        private string GetCleanBluetoothAddress(string input)
        {
            // On failure the input is returned unchanged; a null input throws inside the try, is
            // logged, and comes back as null.
            string parsedDevice = input;
            // take out any left or right parentheses characters (
            // take out any left or right parentheses characters )

            try
            {
                // TrimStart and TrimEnd remove every leading '(' and every trailing ')', keeping
                // any inside the string. For example, "((A1)" becomes "A1" and "(A(1))" becomes
                // "A(1".
                char[] parentheses = { '(' };
                char[] parentheses2 = { ')' };
                parsedDevice = input.TrimStart(parentheses).TrimEnd(parentheses2);
                WriteToLog("parsedDevice = " + parsedDevice);
            }
            catch (System.Exception)
            {
                WriteToLog("failed to remove parentheses");
            }
            return parsedDevice;
        }

        /// <summary>
        /// Only BDS_CONNECTED (5) stores 1 in IsConnected; every other status, including
        /// BDS_CONNECTING (4) and BDS_PAIRED (2), stores 0.
        /// </summary>
        public void SetDeviceIsConnectedState(string btAddress, int bluetoothStatus)
        {
            int isConnected = 0;
            if (bluetoothStatus == (int)BLUETOOTH_DEVICE_STATE.BDS_CONNECTED)
                isConnected = 1;

            m_propHelper.SetIntProperty(btAddress, "IsConnected", isConnected);
        }

        /// <summary>
        /// Handles one status event. It stores class of device, raw status, the derived IsConnected
        /// flag and the friendly name under the cleaned address, then runs first-connect detection
        /// and the per-status handler. Because the lock covers the whole body, the pool, the
        /// pairing list and the property writes are touched by one of these workers at a time.
        /// </summary>
        public void DeviceStatusChangedThread(object obj) // (string device, string friendlyName, int classofdevice, int status)
        {

            // only one thread should be running DeviceStatusChangedThread() at a time
            lock (this)
            {
                string parsedBluetoothAddress = string.Empty;

                try
                {
                    WriteToLog("BrimeVex Service Agent, DeviceStatusChangedThread called");

                    // Unboxing cast; an argument of any other type throws here and is only logged
                    // by the catch below.
                    DeviceStatusThreadParameters parameters = (DeviceStatusThreadParameters)obj;

                    WriteToLog("device: " + parameters.device + " class of device: " + parameters.classofdevice + " status: " + parameters.status);
                    parsedBluetoothAddress = GetCleanBluetoothAddress(parameters.device);

                    // write in registry class of device and status

                    WriteToLog("writing class of device, connection status and name to the registry");
                    // Properties are written before any handler runs, so the handlers and later
                    // reads already see the new ConnectionStatus and IsConnected.
                    m_propHelper.SetIntProperty(parsedBluetoothAddress, "ClassOfDevice", parameters.classofdevice);
                    m_propHelper.SetIntProperty(parsedBluetoothAddress, "ConnectionStatus", parameters.status);
                    SetDeviceIsConnectedState(parsedBluetoothAddress, parameters.status);
                    m_propHelper.SetStringProperty(parsedBluetoothAddress, "DeviceName", parameters.friendlyName);
                    WriteToLog("Writting friendly name of device  " + parsedBluetoothAddress + "  -  " + parameters.friendlyName);


                    BLUETOOTH_DEVICE_STATE state = (BLUETOOTH_DEVICE_STATE)parameters.status;

                    // This check must come before the switch. For a pairing device that now
                    // reports BDS_CONNECTED, HandleFirstConnect stores DeviceType first, and
                    // HandleDeviceConnected then reads that string to choose the pooled type. A
                    // BDS_PAIRED event gets HandleFirstConnect and then HandleDeviceDisconnected.
                    // The address is removed before identification, so first-connect runs once per
                    // pairing even if identification fails.
                    if (devicesInPairingState.Contains(parsedBluetoothAddress))
                    {
                        if (state == BLUETOOTH_DEVICE_STATE.BDS_CONNECTED ||
                            state == BLUETOOTH_DEVICE_STATE.BDS_PAIRED)
                        {
                            // we got first connection to the device
                            devicesInPairingState.Remove(parsedBluetoothAddress);
                            HandleFirstConnect(parsedBluetoothAddress);
                        }
                    }

                    // BDS_CONNECTING and any value outside the enum reach no handler. BDS_PAIRED
                    // shares the disconnect path with BDS_DISCONNECTING, so a device that drops
                    // back to merely paired is treated as disconnected.
                    switch (state)
                    {
                        case BLUETOOTH_DEVICE_STATE.BDS_PAIRING:
                            HandleDevicePairing(parsedBluetoothAddress);
                            break;
                        case BLUETOOTH_DEVICE_STATE.BDS_UNPAIRING:
                            HandleDeviceUnpairing(parsedBluetoothAddress);
                            break;
                        case BLUETOOTH_DEVICE_STATE.BDS_CONNECTED:
                            HandleDeviceConnected(parsedBluetoothAddress);
                            break;
                        case BLUETOOTH_DEVICE_STATE.BDS_PAIRED:
                        case BLUETOOTH_DEVICE_STATE.BDS_DISCONNECTING:
                            HandleDeviceDisconnected(parsedBluetoothAddress);
                            break;
                    }

                    WriteToLog("getting memory consumption when leaving DeviceStatusChangedThread");


                }
                catch (System.Exception e)
                {
                    // Exceptions from any handler are logged here. The lock statement releases the
                    // lock on this path as well.
                    WriteToLog("BrimeVex Service agent, exception " + e + " caught in DeviceStatusChangedThread");
                }
            }
        }

        /// <summary>
        /// Maps the wrapper's integer reply to two results. A reply of 0 gives true and isSupported
        /// true; 1 gives true and isSupported false. Any other reply gives false and leaves
        /// isSupported as the caller set it.
        /// </summary>
        private bool IsServiceSupported(string device, ServiceWrapper serviceWrapper, int serviceGUID, ref bool isSupported)
        {
            bool bResult;

            int isServiceSupportedResult = serviceWrapper.IsServiceSupported(device, serviceGUID);

            if (isServiceSupportedResult == 0)
            {
                bResult = true;
                isSupported = true;
            }
            else if (isServiceSupportedResult == 1)
            {
                bResult = true;
                isSupported = false;
            }
            else
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Returns false as soon as any probe fails, leaving IsNokia or devType as they were at
        /// that point. It returns true once the answer is known.
        /// </summary>
        private bool IdentifyTheDevice(string device, ref ServiceWrapper serviceWrapper, ref bool IsNokia, ref GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType)
        {
            WriteToLog("IdentifyTheDevice() >>> Enter");
            bool isSupported = false;

            // Probe 0 alone sets IsNokia. When it is false the type probes are skipped, devType
            // keeps the caller's value, and the result is still true.
            if (!IsServiceSupported(device, serviceWrapper, 0, ref isSupported))
            {
                return false;
            }

            // if not a Nokia accessory just return
            IsNokia = isSupported;
            if (!IsNokia)
            {
                return true;
            }


            // Type probes run in the order 1, 2, 4, 3, 5, 6, 7, and the first supported one wins.
            // A device that answers yes to more than one probe gets the earlier type in this
            // sequence, so reordering the blocks changes identification.
            if (!IsServiceSupported(device, serviceWrapper, 1, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_KUIKKA;
                return true;
            }

            if (!IsServiceSupported(device, serviceWrapper, 2, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI;
                return true;
            }

            if (!IsServiceSupported(device, serviceWrapper, 4, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY;
                return true;
            }

            if (!IsServiceSupported(device, serviceWrapper, 3, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX;
                return true;
            }

            if (!IsServiceSupported(device, serviceWrapper, 5, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU;
                return true;
            }

            if (!IsServiceSupported(device, serviceWrapper, 6, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA;
                return true;
            }

            if (!IsServiceSupported(device, serviceWrapper, 7, ref isSupported))
            {
                return false;
            }

            if (isSupported)
            {
                devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL;
                return true;
            }

            // No type probe matched, yet the result is true, so HandleFirstConnect still writes
            // IsNokia 1 and DeviceType "UnknownDevice".
            devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_UNKNOWN;

            return true;

        }

        /// <summary>
        /// The DeviceType strings written here are read back by GetDeviceTypeEnumFromString, so
        /// both must spell each type identically. When IsNokia is false, only IsNokia=0 is written
        /// and DeviceType is not touched here.
        /// </summary>
        private void SetDevicePropsInReg(string device, bool IsNokia, GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType)
        {
            if (!IsNokia)
            {
                m_propHelper.SetIntProperty(device, "IsNokia", 0);
                return;
            }

            m_propHelper.SetIntProperty(device, "IsNokia", 1);

            switch (devType)
            {
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_KUIKKA:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "Kuikka");
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "Peltori");
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "Marley");
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "Hendrix");
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "Guru");
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA:
                    m_propHelper.SetStringProperty(device, "DeviceType", "Amanda");
                    break;
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "Angel");
                        break;
                    }
                // "UnknownDevice" maps back to GEAR_DEVICE_TYPE_UNKNOWN, as does any type without
                // a case here, such as PRECIOUS.
                default:
                    {
                        m_propHelper.SetStringProperty(device, "DeviceType", "UnknownDevice");
                        break;
                    }
            }
        }

        /// <summary>
        /// Picks a host name per type and appends '?' and the device id; for example, GURU with id
        /// "A1" gives the Guru first-connect string followed by "?A1". Unlike the stored DeviceType
        /// mapping, PRECIOUS has its own entry here, and any other unlisted type gets the
        /// UnknownAccessoryFw host.
        /// </summary>
        private string GetWelcomePageUri(GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType, string deviceId)
        {
            string welcomePageUri = "";
            switch (devType)
            {
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_KUIKKA:
                    {
                        welcomePageUri = "brimevex-first-connect://Kuikka";
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI:
                    {
                        welcomePageUri = "brimevex-first-connect://Peltori";
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY:
                    {
                        welcomePageUri = "brimevex-first-connect://Marley";
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX:
                    {
                        welcomePageUri = "brimevex-first-connect://Hendrix";
                        break;
                    }

                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PRECIOUS:
                    {
                        welcomePageUri = "brimevex-first-connect://Precious";
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU:
                    {
                        welcomePageUri = "brimevex-first-connect://Guru";
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA:
                    {
                        welcomePageUri = "brimevex-first-connect://Amanda";
                        break;
                    }
                case GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL:
                    {
                        welcomePageUri = "brimevex-first-connect://Angel";
                        break;
                    }
                default:
                    {
                        welcomePageUri = "brimevex-first-connect://UnknownAccessoryFw";
                        break;
                    }
            }
            welcomePageUri = welcomePageUri + "?" + deviceId;
            return welcomePageUri;
        }

        /// <summary>
        /// Called from DeviceStatusChangedThread once per pairing. If any probe fails, nothing is
        /// stored and neither a toast nor a launch happens. For a device flagged by probe 0, the
        /// localized toast title decides the path. An empty title makes the service wrapper launch
        /// the welcome URI directly, except for PRECIOUS. A non-empty title raises a toast carrying
        /// that URI through the property helper.
        /// </summary>
        private void HandleFirstConnect(string device)
        {
            WriteToLog("HandleFirstConnect");

            bool isNokia = false;
            GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_UNKNOWN;

            if (IdentifyTheDevice(device, ref m_serviceWrapper, ref isNokia, ref devType))
            {
                SetDevicePropsInReg(device, isNokia, devType);
                // set toast message to show the Welcome HTML page
                if (isNokia)
                {
                    string welcomePageUri = GetWelcomePageUri(devType, device);

                    if (welcomePageUri.Length != 0)
                    {
                        WriteToLog(string.Format(">>> Invoking toast message for device: {0}", device));
                        string toastTitle = gearDeviceUtils.GetToastMessge(devType, AppResources.ResourceManager, AppResources.Culture);

                        if (string.IsNullOrEmpty(toastTitle))
                        {
                            // sometimes launch uri cause issue on shell (BR task t3064512).
                            if (devType != GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PRECIOUS)
                                m_serviceWrapper.LaunchUri(welcomePageUri);
                        }
                        else
                        {
                            m_propHelper.InvokeToast(ACC_FRAMEWORKUI_GUID, welcomePageUri, toastTitle, string.Empty);
                            WriteToLog(string.Format("Invoking toast message for device: {0} with toast title: {1} which will launch uri: {2} <<<", device, toastTitle, welcomePageUri));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys are collected first because a Dictionary cannot be modified while it is being
        /// enumerated. For example, with three pooled devices of which one has audio connected, the
        /// other two are disposed and removed, leaving one entry.
        /// </summary>
        private void CleanDevicePool()
        {
            if (m_connectedDevices.Count <= DEVICE_POOL_SIZE)
            {
                return;
            }

            List<string> emptyItems = new List<string>();

            //Find not audio connected connected devices
            foreach (KeyValuePair<string, GearDeviceAudio> deviceObject in m_connectedDevices)
            {
                if (!deviceObject.Value.IsAudioConnected())
                {
                    emptyItems.Add(deviceObject.Key);                    
                }            
            }

            //Clean not audio connected items
            foreach (string item in emptyItems)
            {				
                if (m_connectedDevices[item] != null)
                {
                    m_connectedDevices[item].Dispose();
                    m_connectedDevices[item] = null;
                }								
                m_connectedDevices.Remove(item);
            }

        }

        /// <summary>
        /// A pooled device is only UnInit'ed and stays in the pool, so a reconnect reuses the same
        /// instance through GetGearDeviceAudio. It leaves the pool only when CleanDevicePool finds
        /// the pool above its size and the device not audio connected.
        /// </summary>
        private void HandleDeviceDisconnected(string device)
        {
            WriteToLog("HandleDeviceDisconnected");

            if (m_connectedDevices.ContainsKey(device))
            {
                // the device was added to our device pool (meaning it is one of our devices)
                WriteToLog("Uninitializing the device");
                m_connectedDevices[device].UnInit();
                WriteToLog("Uninitializing the device is done");
            }
            else
            {
                // the device was not added to our device pool 
                // but it might be one of ours

                // NOTE: this plugin uses the Device Pool for disconnection detection but 
                // furthermore if there is a device that is not paired in the system
                // it will be left with the not connected flag off as it never reaches the pool
                // and we need to synchronize that.
                WriteToLog("the device was not added to our device pool ");
                // A temporary instance, always built with the PELTORI type, used only to refresh
                // the tile for an address outside the pool and disposed straight after.
                GearDeviceAudio gda = new GearDeviceAudio(device, (int)GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI);
                WriteToLog("Updating tile from HandleDeviceDisconnected()");
                gda.UpdateDeviceTile(device);
                gda.Dispose();
                gda = null;
            }

            // Runs after both branches, so the pool is checked for trimming on every disconnect
            // event.
            CleanDevicePool();
        }

        // deviceType = "Kuikka", "Peltori", etc
        private GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT GetDeviceTypeEnumFromString(string devType)
        {
            // The comparison is case-sensitive and exact. Null, an empty string, "UnknownDevice"
            // or any other text falls through to GEAR_DEVICE_TYPE_UNKNOWN, and PRECIOUS can never
            // be produced from a stored string.
            GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_UNKNOWN;

            if (devType == "Kuikka")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_KUIKKA;
            }
            else if (devType == "Peltori")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI;
            }
            else if (devType == "Marley")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY;
            }
            else if (devType == "Hendrix")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX;
            }
            else if (devType == "Guru")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU;
            }
            else if (devType == "Amanda")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA;
            }
            else if (devType == "Angel")
            {
                Type = GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL;
            }

            return Type;
        }

        /// <summary>
        /// The DeviceType string stored on first connect decides the path. A device never
        /// identified, or stored as unknown, only gets a tile refresh through a temporary instance.
        /// A known type is taken from or added to the pool, and Init is called on it at every
        /// connect.
        /// </summary>
        private void HandleDeviceConnected(string deviceBtAddress)
        {
            WriteToLog("HandleDeviceConnected");

            string devTypeStr = m_propHelper.GetStringProperty(deviceBtAddress, "DeviceType");

            // convert to enum
            GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType = GetDeviceTypeEnumFromString(devTypeStr);

            // if generic Bluetooth device
            if (devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_UNKNOWN)
            {
                // generic bluetooth device
                WriteToLog("Generic bluetooth device");
                GearDeviceAudio gda = new GearDeviceAudio(deviceBtAddress, (int)GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI);
                WriteToLog("Updating tile from HandleDeviceConnected()");
                gda.UpdateDeviceTile(deviceBtAddress);
                gda.Dispose();
                gda = null;
                return;
            }

            // An existing pool entry is reused with its original type; devType matters only when
            // the entry is created.
            GearDeviceAudio gd = GetGearDeviceAudio(deviceBtAddress, (int)devType);

            gd.Init();
        }

        /// <summary>
        /// Accessory is unpaired from system but not necesserily turned off (i.e still connected)
        /// </summary>
        private void HandleDeviceUnpairing(string device)
        {
            // The stored DeviceType is read before RemoveDevice is called, so the tile update
            // still uses the type the device had. The tile is refreshed for unknown and every
            // listed type; KUIKKA is not listed and gets no refresh. The temporary instance uses
            // the stored type, not PELTORI. Any pooled instance for this address is not touched.
            WriteToLog("HandleDeviceUnpairing");

            // PAIR/UNPAIR NOT CONNECT/DISCONNECT EVENT

            string devTypeStr = m_propHelper.GetStringProperty(device, "DeviceType");

            // convert to enum
            GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType = GetDeviceTypeEnumFromString(devTypeStr);

            // remove the device info from registry
            m_propHelper.RemoveDevice(device);

            // update tile if it exists
            if (devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_UNKNOWN
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL)
            {
                GearDeviceAudio gda = new GearDeviceAudio(device, (int)devType);
                WriteToLog("Updating tile from HandleDeviceUnpairing()");
                gda.UpdateDeviceTile(device);
                gda.Dispose();
                gda = null;
            }


        }

        /// <summary>
        /// Account is paired to system but not yet fully initialized (i.e. first connection not done and more)
        /// </summary>
        private void HandleDevicePairing(string device)
        {
            // The address is recorded at most once. DeviceStatusChangedThread removes it on the
            // next BDS_CONNECTED or BDS_PAIRED event for that address and runs first-connect
            // handling; other events, such as BDS_DISCONNECTING, leave it in the list.
            WriteToLog("HandleDevicePairing");

            if (!devicesInPairingState.Contains(device))
            {
                // Can't determine between pairing and what pairing leads into
                // So instead, just mark the device as got a pairing state event
                // and wait until next event with this device and act accordingly
                devicesInPairingState.Add(device);
            }
            else
            {
                WriteToLog("devicesInPairingState already contains " + device);
            }
        }

        /// <summary>
        /// Asks the service for a fresh list on every call and compares addresses exactly and
        /// case-sensitively. A service error and an empty list both give false.
        /// </summary>
        private bool IsDeviceConnected(string deviceAddress)
        {
            List<string> connectedDevices = GetConnectedDevices();

            if (connectedDevices == null)
            {
                return false;
            }

            foreach (string device in connectedDevices)
            {
                if (deviceAddress.Equals(device))
                {
                    return true;
                }
            }
            return false;
        }

        // get the currently connected OBA supporting devices
        private List<string> GetConnectedDevices()
        {
            // The service signals failure by returning the text "1", ignoring surrounding
            // whitespace; that case is logged as an error and returns null.
            string result = m_serviceWrapper.GetConnectedDevices();
            string errorMessage = "1";

            if (result.Trim().Equals(errorMessage))
            {
                // error occurred in getting device info from service
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("error getting devices from service");
                }
                return null;
            }
            // a list of connected devices
            WriteToLog("device list from service: " + result);

            List<string> parsedDevices = new List<string>();

            string[] delimiter = new string[1];
            delimiter[0] = "**";

            // For example, "(A1)-x**(B2)-y" splits on "**" into "(A1)-x" and "(B2)-y". Each piece
            // is cut at '-' and its first part loses leading '(' and trailing ')', giving "A1" and
            // "B2". RemoveEmptyEntries drops empty pieces, such as those from a leading or doubled
            // "**".
            if (!String.IsNullOrWhiteSpace(result))
            {
                string[] individualDevices = result.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

                foreach (string theDevice in individualDevices)
                {
                    string[] indv = theDevice.Split(new char[] { '-' });
                    if (indv.Length > 0)
                    {
                        // take out any left or right parentheses characters (

                        char[] parentheses = { '(' };
                        // take out any left or right parentheses characters )

                        char[] parentheses2 = { ')' };
                        try
                        {
                            WriteToLog("adding device " + indv[0].TrimStart(parentheses).TrimEnd(parentheses2) + " to parsed connected list");
                            parsedDevices.Add(indv[0].TrimStart(parentheses).TrimEnd(parentheses2));
                        }
                        catch (System.Exception)
                        {
                            if (CEtwLogging.Instance() != null)
                            {
                                CEtwLogging.Instance().ObaError("exception when creating parsed connected device list");
                            }
                        }
                    }
                }
                WriteToLog("number of parsed connected devices: " + parsedDevices.Count);
                return parsedDevices;
            }
            // An empty or whitespace-only reply also returns null, so callers treat "no connected
            // devices" the same as a service error.
            return null;

        }

        /// <summary>
        /// Sets IsProtocolConnected to 0 for every device the property helper lists, whether or not
        /// it is connected.
        /// </summary>
        private void ClearConnectionStatusInRegistry()
        {
            WriteToLog("ClearConnectionStatusInRegistry");

            // read the registry
            IList<string> devicesInRegistry = m_propHelper.GetDevices();

            foreach (string device in devicesInRegistry)
            {
                WriteToLog("clearing protocol connection status for device " + device);
                m_propHelper.SetIntProperty(device, "IsProtocolConnected", 0);
            }
        }

        // this method is called if a device is not connected anymore and its registry setting shows it connected
        // we update the tile accordingly
        private void UpdateNotConnectedTile(string btAddress)
        {
            // Uses the same type filter as HandleDeviceUnpairing: unknown and every listed type
            // get a refresh, and KUIKKA is skipped. The temporary instance gets the stored type
            // and is disposed immediately.
            string devTypeStr = m_propHelper.GetStringProperty(btAddress, "DeviceType");

            // convert to enum
            GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT devType = GetDeviceTypeEnumFromString(devTypeStr);

            // update device tile
            if (devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_UNKNOWN
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_PELTORI
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_HENDRIX
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_MARLEY
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_GURU
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_AMANDA
            || devType == GearDeviceUtils.GEAR_DEVICE_TYPE_OBA_WINPRT.GEAR_DEVICE_TYPE_ANGEL)
            {
                GearDeviceAudio gda = new GearDeviceAudio(btAddress, (int)devType);
                WriteToLog("Updating tile from UpdateNotConnectedTile()");
                gda.UpdateDeviceTile(btAddress);
                gda.Dispose();
                gda = null;
            }
        }


        /// <summary>
        /// IsProtocolConnected is cleared for all stored devices first, and this method never sets
        /// it back to 1. Connected devices are also routed through HandleDeviceConnected, which
        /// puts known types into the pool and calls Init on them.
        /// </summary>
        private void SynchronizeConnectedDevices()
        {
            WriteToLog("SynchronizeConnectedDevices");
            //clear number of devices in registry
            ClearConnectionStatusInRegistry();

            // Problem with this approach is that device pool saved to Registry but the number of devices (and their btaddresses)
            // are not saved to registry. This means that after OnBoot, the registry does not know about the devices
            // Also note, that just because device exists in registry does not mean its paired. It can be unpaired devince as well that is not connected, or part of device pool
            // Therefore, we need to sync registry and connected devices

            // Solution: Clear isConnected bool from registry. OnBoot, get the currently connected devices and update registry with isConnected bool again

            // get the currently connected OBA supporting devices
            List<string> connectedDevices = GetConnectedDevices();

            // read the registry
            IList<string> devicesInRegistry = m_propHelper.GetDevices();

            // if no connected devices, update registry 
            if (connectedDevices == null)
            {
                // A null list, from a service error or from no connected devices, marks every
                // stored device disconnected and refreshes its tile.
                foreach (string device in devicesInRegistry)
                {
                    m_propHelper.SetIntProperty(device, "IsConnected", 0);
                    m_propHelper.SetIntProperty(device, "IsProtocolConnected", 0);
                    UpdateNotConnectedTile(device);
                }
                return;
            }

            WriteToLog("number of devices in registry " + devicesInRegistry.Count);

            // update tile and registry
            bool isConnected;
            // Compares trimmed addresses in a nested loop, so a stored " A1" matches a reported
            // "A1". ConnectionStatus and HandleDeviceConnected use the reported string, while
            // IsConnected is written under the stored one.
            foreach (string bda in devicesInRegistry)
            {
                isConnected = false;
                WriteToLog("registry device: " + bda);
                // see see if it is found in connected devices, set to true in devices in registry
                foreach (string connected in connectedDevices)
                {
                    WriteToLog("connected device: " + connected);
                    if (bda.Trim().Equals(connected.Trim()))
                    {
                        isConnected = true;
                        WriteToLog("device " + bda.Trim() + " is connected");
                        // Stores BDS_CONNECTED (5) as ConnectionStatus, the same code a live
                        // connect event would write through DeviceStatusChangedThread.
                        m_propHelper.SetIntProperty(connected, "ConnectionStatus", (int)BLUETOOTH_DEVICE_STATE.BDS_CONNECTED);
                        HandleDeviceConnected(connected);
                        break;
                    }
                }
                // write isConnected to registry
                WriteToLog("setting device " + bda.Trim() + " connected status to " + isConnected + " in registry");
                if (isConnected)
                    m_propHelper.SetIntProperty(bda, "IsConnected", 1);
                else
                {
                    m_propHelper.SetIntProperty(bda, "IsConnected", 0);
                    m_propHelper.SetIntProperty(bda, "IsProtocolConnected", 0);
                    // this disconnect device does not get status change event if it was disconnected during killed state.
                    // Hence we need this code to update that disconnect to reg & UI.
                    UpdateNotConnectedTile(bda);                    
                }
            }
        }

        /// <summary>
        /// Creates the pool and helpers; devicesInPairingState and the RPC manager are created only
        /// by StartListeners. The unhandled-exception subscription is posted to the deployment
        /// dispatcher rather than made directly, and the static flag stops later instances from
        /// posting it again.
        /// </summary>
        public ScheduledAgent()
        {
            m_connectedDevices = new Dictionary<string, GearDeviceAudio>();
            m_propHelper = new DevPropHelper();
            m_serviceWrapper = new ServiceWrapper();
            gearDeviceUtils = new GearDeviceUtils();
            // Subscribe to the managed exception handler
            if (!_classInitialized)
            {
                _classInitialized = true;
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                });
            }
        }

        /// <summary>
        /// Dispose class
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize after a full dispose stops the finalizer from calling
            // Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeat calls into no-ops. Only m_propHelper is released, and
            // only on the Dispose() path; from the finalizer (disposing false) managed objects are
            // left alone, as the standard dispose pattern requires.
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if (m_propHelper != null)
                    {
                        m_propHelper.Dispose();
                        m_propHelper = null;
                    }
                }
                disposed = true;
            }
        }

        ~ScheduledAgent()
        {
            // Finalizer path; it only marks the object disposed, because Dispose(false) skips
            // managed resources.
            Dispose(false);
        }


        /// <summary>
        /// ScheduledAgent_UnhandledException
        /// </summary>
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached it breaks into it; otherwise the exception message is
            // passed to ShowDummyToast. The event args are not marked as handled here.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
            else
            {
                ShowDummyToast(e.ExceptionObject.Message);
            }
        }

        /// <summary>
        /// If IsObaDisabled reports OBA_ALREADY_DISABLED, it returns before any listener, the RPC
        /// manager, the pairing list or the battery agent is started. Otherwise it registers this
        /// object with the service wrapper, hooks power-source changes, starts RPC and sets this
        /// object as the RPC callback. It then creates the pairing list, reconciles stored devices
        /// and finally starts BatteryAgent. Each lifecycle hook calls it inside a try that stops
        /// the battery agent on failure.
        /// </summary>
        private void StartListeners()
        {
            WriteToLog("BrimeVex Service Agent, StartListeners called");

            if (m_serviceWrapper.IsObaDisabled() == OBA_ALREADY_DISABLED)
            {
                return;
            }

            // Called only for its side effect; the returned instance is discarded.
            Cellular.GetInstance();
            m_serviceWrapper.StartListeners(this);

            DeviceStatus.PowerSourceChanged += DeviceStatus_PowerSourceChanged;

            rpcManagerWrapper = new RPCManagerWrapper();
            rpcManagerWrapper.StartRPC();
            rpcManagerWrapper.SetRpcInterfaceCallback(this);

            devicesInPairingState = new List<string>();

            SynchronizeConnectedDevices();

            BatteryAgent.Start();
        }

        /// <summary>
        /// Unhooks the power-source event, stops RPC and clears its callback, then stops the
        /// battery agent. The service wrapper listeners, the pool and the pairing list are left as
        /// they are. The null check lets it run after StartListeners returned early.
        /// </summary>
        public void StopListeners()
        {
            WriteToLog("BrimeVex Service Agent, StopListeners called");

            try
            {
                // Removing a handler that was never added is a no-op for a C# event; the try
                // swallows anything the event access throws.
                DeviceStatus.PowerSourceChanged -= DeviceStatus_PowerSourceChanged;
            }
            catch
            {
            }

            if (rpcManagerWrapper != null)
            {
            // RPC is stopped before its callback is cleared and the reference dropped.
            rpcManagerWrapper.StopRPC();
                rpcManagerWrapper.SetRpcInterfaceCallback(null);
                rpcManagerWrapper = null;
            }

            BatteryAgent.Stop();
        }

        /// <summary>
        /// Plays the notification sound only when the stored charger-sound value is above zero, the
        /// power source is not External, and the ringer/vibrate state is 2 or 3. For example,
        /// unplugging with a value of 1 and state 2 plays it, while plugging in never does. Any
        /// failure is logged, not rethrown.
        /// </summary>
        void DeviceStatus_PowerSourceChanged(object sender, EventArgs e)
        {
            try
            {
                // check if charging sound is allowed to be played
                if (DevPropHelper.GetChargerSoundAllowedValue() > 0)
                {
                    // On battery ?
                    if (DeviceStatus.PowerSource != PowerSource.External)
                    {
                        // Trigger events only on normal or vibrate modes
                        int ringerVibrateMode = DevPropHelper.GetRingerVibrateState();
                        if (ringerVibrateMode == 2 || ringerVibrateMode == 3)
                        {
                            // A fresh ServiceWrapper is created for each sound rather than using
                            // m_serviceWrapper.
                            ServiceWrapper serviceWrapper = new ServiceWrapper();
                            serviceWrapper.PlayNotificationSound();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("BrimeVex Service Agent, exception " + ex.ToString() +
                                                 " caught in DeviceStatus_PowerSourceChanged");
                }
            }
        }
        #region Actions

        /// <summary>
        /// Any exception from StartListeners is logged at error level and BatteryAgent.Stop is
        /// called; the exit line is logged on both paths.
        /// </summary>
        protected override void OnBoot()
        {
            try
            {
                ShowDummyToast("Started on boot");
                WriteToLog("----------------------OnBoot() >>> Enter------------------------");

                StartListeners();
            }
            catch (System.Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                    CEtwLogging.Instance().ObaError("BrimeVex Service Agent, exception " + ex.ToString() + " caught in OnBoot");
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                }
                BatteryAgent.Stop();
            }
            WriteToLog("----------------------OnBoot() <<< Exit------------------------");
        }

        /// <summary>
        /// Logs the restart at error level with memory statistics before starting listeners, then
        /// handles failures the same way OnBoot does.
        /// </summary>
        protected override void OnRestartAfterUnexpectedTermination()
        {

            try
            {
                ShowDummyToast("Started on OnRestartAfterUnexpectedTermination");
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                    CEtwLogging.Instance().ObaError("BrimeVex Service Agent, OnRestartAfterUnexpectedTermination called");
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                    CEtwLogging.Instance().MemStats();
                }
                StartListeners();
            }
            catch (System.Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                    CEtwLogging.Instance().ObaError("BrimeVex Service Agent, exception " + ex.ToString() + " caught in OnRestartAfterUnexpectedTermination");
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                }
                BatteryAgent.Stop();
            }
        }

        /// <summary>
        /// RPC callback that only writes the reported version and success flag to the log.
        /// </summary>
        public void OBAVersionReceived(string versionbuff, int buffsize, int isCallSuccess)
        {
            WriteToLog("OBAVersionReceived " + isCallSuccess + "OBAVersionReceived:" + versionbuff);
        }

        /// <summary>
        /// Same start sequence and failure handling as OnBoot. The enter message is written only
        /// when a logger instance exists, a check that WriteToLog also makes.
        /// </summary>
        protected override void OnRestartAfterUpdate()
        {
            try
            {
           
                ShowDummyToast("Started on OnRestartAfterUpdate");
                if (CEtwLogging.Instance() != null)
                {
                    WriteToLog("----------------------------OnRestartAfterUpdate() >>> Enter----------------------------\nNokia Accessories Service Agent, OnRestartAfterUpdate called");
                }
                StartListeners();
            }
            catch (System.Exception ex)
            {
                if (CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                    CEtwLogging.Instance().ObaError("BrimeVex Service Agent, exception " + ex.ToString() + " caught in OnRestartAfterUpdate");
                    CEtwLogging.Instance().ObaError("++++++++++++ERROR+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                }
                BatteryAgent.Stop();
            }
            WriteToLog("----------------------------OnRestartAfterUpdate() <<< Exit----------------------------");
        }

        public void ShowDummyToast(string msg)
        {
        }
        #endregion

        /// <summary>
        /// Set to true by each of the three ObaFwk entry points before it calls the matching
        /// lifecycle method.
        /// </summary>
        public bool ObaFwkActive { get; set; }


        /// <summary>
        /// Catches only AccessViolationException; other exceptions from StartListeners are already
        /// caught inside OnBoot.
        /// </summary>
        public void ObaFwkOnBoot()
        {
            try
            {
                WriteToLog("ObaFwkOnBoot >>> Enter");

                ObaFwkActive = true;
                OnBoot();
            }
            catch (AccessViolationException exp)
            {
                string s = exp.ToString();
                WriteToLog("ObaFwkOnBoot: " + s);
            }
            WriteToLog("ObaFwkOnBoot <<< Exit");
        }

        /// <summary>
        /// Same pattern without a catch, since OnRestartAfterUnexpectedTermination catches its own
        /// exceptions from StartListeners; enter and exit are logged at error level.
        /// </summary>
        public void ObaFwkOnRestartAfterUnexpectedTermination()
        {
            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaError("OnRestartAfterUnexpectedTermination >>> Enter");
            }
            ObaFwkActive = true;
            OnRestartAfterUnexpectedTermination();
            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaError("OnRestartAfterUnexpectedTermination <<< Exit");
            }
        }

        /// <summary>
        /// Same pattern as the other ObaFwk entry points; OnRestartAfterUpdate catches its own
        /// exceptions from StartListeners.
        /// </summary>
        public void ObaFwkOnRestartAfterUpdate()
        {
            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaError("ObaFwkOnRestartAfterUpdate >>> Enter");
            }

            ObaFwkActive = true;
            OnRestartAfterUpdate();

            if (CEtwLogging.Instance() != null)
            {
                CEtwLogging.Instance().ObaError("ObaFwkOnRestartAfterUpdate <<< Exit");
            }
        }

        /// <summary>
        /// Carries one status event to DeviceStatusChangedThread through Thread.Start's single
        /// object argument. The device field still has its parenthesized form and is cleaned only
        /// in the worker.
        /// </summary>
        private struct DeviceStatusThreadParameters
        {
            public string device;
            public string friendlyName;
            public int classofdevice;
            public int status;
        }



    }
}
