/*
 * Manages one Bluetooth audio accessory through a native CAudioGearDevice. Init creates and starts
 * the native object and schedules a delayed connect. OnConnectStatus then either schedules another
 * attempt 3 seconds later, up to 20 attempts, or on success subscribes for notifications, requests
 * the initial values and arms a 5-second check that resubscribes if the battery, talk/playback or
 * charge notification has not arrived. The class is also the native object's callback sink:
 * parameter updates become debounced tile refreshes, and key presses become phone actions handled
 * on a new thread. Connection state is read from per-device properties held by DevPropHelper.
 * Settings, power off and factory reset go through SetPropertyInDevice, which relies on one-shot
 * timers that are replaced before each new schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using System.Runtime.InteropServices;
using System.Windows.Resources;
using Microsoft.Phone;
using System.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using NokiaFrameworkOBAWinPRT;

namespace LordaDex
{
    /// <summary>
    /// Gear device. Contains all logic pertaining to protocol connections and gear settings.
    /// </summary>
    class GearDeviceAudio : IGearCallbackInterface, System.IDisposable
    {
        /// <summary>
        /// when should first connection be tried
        /// </summary>
        private const int INITIAL_CONNECTION_DELAY = 1000;

        /// <summary>
        /// delay between connection tries
        /// </summary>
        private const int CONNECTION_DELAY = 3000;

        /// <summary>
        /// maximum number times to try to connect
        /// </summary>
        private const int MAX_RECONNECTION_TRIES = 20;

        /// <summary>
        /// Delay to subscribe for parameters, this timer is here because
        /// of network problem was found in the protocol implementation 2.5
        /// </summary>
        private const int SUBSCRIBE_PARAMETER_DELAY = 5000;

        /// <summary>
        /// lock for tile update, such that tile is not updated as the same time
        /// </summary>
        private static Object lockApplicationTileUpdate = new Object();

        /// <summary>
        /// btaddress of the device
        /// </summary>
        private string m_btAddress;

        /// <summary>
        /// type of device (kuikka, peltori etc.)
        /// </summary>
        private int m_deviceType;

        /// <summary>
        /// tries connecting with attempts
        /// </summary>
        private int m_reconnectionTries;

        /// <summary>
        /// used for handling connection tries
        /// </summary>
        private Timer m_connectTimer;

        /// <summary>
        /// used for delaying subscribe parameters. These are here because
        /// of the network problem of the protocol implementation
        /// </summary>
        private Timer m_subscribeParameterTimer;

        /// <summary>
        /// for network problems.
        /// </summary>
        private Boolean m_receivedBatteryLevel;

        /// <summary>
        /// for network problems.
        /// </summary>
        private Boolean m_receivedTalkOrPlaybackTime;

        /// <summary>
        /// device properties in the registry
        /// </summary>
        private DevPropHelper m_propHelper;

        /// <summary>
        /// m_gearDevice
        /// </summary>
        private CAudioGearDevice m_gearDevice;

        /// <summary>
        /// guard for protocol connected 
        /// </summary>
        private Boolean m_isProtocolConnected;

        /// <summary>
        /// used for tile updates
        /// </summary>
        private Timer m_tileUpdateTimer;

        /// <summary>
        /// Delay in milliseconds that OnPowerOffEventReceived passes to DoDelayedPowerOff for
        /// device type 4. SetPropertyInDevice sets it to 0 before a factory reset, which skips the
        /// delayed native uninit, or to 800 before a power off. It returns to the 700 default after
        /// each power-off event.
        /// </summary>
        private int m_unInitDelayTime;

        /// <summary>
        /// power off timer
        /// </summary>
        private Timer m_powerOffTimer;

        /// <summary>
        /// reset timer
        /// </summary>
        private Timer m_resetTimer;

        /// <summary>
        /// Set by ChargeNotificationReceived and cleared on each successful connect;
        /// SubscribeParameterCallback resubscribes while it is still false.
        /// </summary>
        private Boolean m_chargenotificationreceived;

        /// <summary>
        /// The address given to the constructor; it is the key for every property lookup made for
        /// this device.
        /// </summary>
        public string GetBtAddress()
        {
            return m_btAddress;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public GearDeviceAudio(string btAddress, int deviceType)
        {
            m_btAddress = btAddress;
            m_deviceType = deviceType;
            m_reconnectionTries = 0;
            // Only the property helper is created here; the native gear device does not exist
            // until Init runs, so methods that use m_gearDevice need Init first.
            m_propHelper = new DevPropHelper();
            m_isProtocolConnected = false;
            // Starts at the 700 ms default, so a power-off event arriving before any
            // SetPropertyInDevice call uses that delay.
            m_unInitDelayTime = DEFAULT_UNINIT_DELAY_TIME;
        }

        #region Dispose

        /// <summary>
        /// implementation of disposable interface
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the managed members, and SuppressFinalize keeps the finalizer
            // from making a second, empty pass.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        /// <summary>
        /// virtual dispose function
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeated Dispose calls into no-ops.
            if (!disposed)
            {
                // On the finalizer path (disposing false) no member is touched, because other
                // managed objects may already have been finalized.
                if (disposing)
                {
                    // Free any other managed objects here
                    DisposePropHelper();
                    // Each helper checks its field for null, disposes it and sets it to null, so a
                    // repeated call does nothing.
                    DisposeParameterTimer();
                    DisposeConnectTimer();
                    DisposeResetTimer();
                    DisposePowerOffTimer();
                    DisposeTileUpdateTimer();
                    DisposeGearDevice();
                }

                disposed = true;
            }
        }

        /// <summary>
        /// dispose to the destructor
        /// </summary>
        ~GearDeviceAudio()
        {
            // Passes false, so only the disposed flag is set.
            Dispose(false);
        }

        /// <summary>
        /// Dispose tile update timer.
        /// </summary>
        private void DisposeTileUpdateTimer()
        {
            // Has no lock of its own; DoDelayedTileUpdate calls it while holding the lock on this
            // instance.
            if (m_tileUpdateTimer != null)
            {
                m_tileUpdateTimer.Dispose();
                m_tileUpdateTimer = null;
            }
        }

        #endregion

        #region Tile update timer

        /// <summary>
        /// Do delayed tile update. During delay if called this method again,
        /// the earlier update is canceled and this new update is used. 
        /// This is done this way to get sane tile update estimates.
        /// </summary>
        public void DoDelayedTileUpdate(int delay)
        {
            // Debounces tile refreshes. For example, a battery update at t=0 schedules a refresh
            // for 500 ms. A talk-time update at t=200 disposes that timer and schedules a new one,
            // so a single refresh runs at about t=700. Locking on this instance keeps two callback
            // threads from replacing the timer at the same time.
            lock (this)
            {
                DisposeTileUpdateTimer();
                // A period of -1 (Timeout.Infinite) makes the timer fire once, after delay
                // milliseconds, on a thread-pool thread.
                m_tileUpdateTimer= new Timer(UpdateTileCallback, null, delay, -1);
            }
        }

        /// <summary>
        /// update tile callback
        /// </summary>
        private void UpdateTileCallback(object notneededobj)
        {
            WriteToLog("Inside UpdateTileCallback()");
            // Refreshes the tile for this instance's own address.
            UpdateDeviceTile(m_btAddress);
        }
        #endregion

        #region Poweroff

        /// <summary>
        /// Dispose poweroff timer.
        /// </summary>
        private void DisposePowerOffTimer()
        {
            // lock on this is re-entrant, so DoDelayedPowerOff can call this while already holding
            // the same lock.
            lock (this)
            {
                if (m_powerOffTimer != null)
                {
                    m_powerOffTimer.Dispose();
                    m_powerOffTimer = null;
                }
            }
        }

        /// <summary>
        /// Do delayed poweroff with an unint
        /// </summary>
        public void DoDelayedPowerOff(int delay)
        {
            lock (this)
            {
                DisposePowerOffTimer();
                // One-shot timer; a second call within the delay cancels the first scheduled
                // uninit.
                m_powerOffTimer = new Timer(PowerOffCallback, null, delay, -1);
            }
        }

        /// <summary>
        /// powwer off callback
        /// </summary>
        private void PowerOffCallback(object notneededobj)
        {
            WriteToLog("Inside PowerOffCallback()");
            // Calls the native object's UnInit directly; it does not run this class's UnInit,
            // which only changes local and stored state.
            m_gearDevice.UnInit();
        }

        /// <summary>
        /// Only device type 4 reacts to the power-off notice; for every other type this method does
        /// nothing.
        /// </summary>
        public void OnPowerOffEventReceived()
        {
            if (m_deviceType == 4)
            {
                // The stored flag is cleared first, so the tile refresh 100 ms later shows the
                // device as disconnected and IsProtocolConnected returns false from now on.
                m_propHelper.SetIntProperty(m_btAddress, "IsProtocolConnected", 0);
                DoDelayedTileUpdate(100);
                // A delay of 0, set before a factory reset, skips the native uninit and leaves the
                // reset timer to act. After an explicit power off the delay is 800 ms, otherwise
                // 700.
                if (m_unInitDelayTime > 0)
                {
                    DoDelayedPowerOff(m_unInitDelayTime);
                }
                // Restored after every event, so a later power-off that SetPropertyInDevice did
                // not trigger uses the 700 ms default.
                m_unInitDelayTime = DEFAULT_UNINIT_DELAY_TIME;
            }
        }

        #endregion
        #region IGearCallbackInterface
        /// <summary>
        /// IGearCallbackInterface battery update received
        /// </summary>
        public void BatteryUpdateReceived(string btAddress, uint batteryLevel)
        {
            // The level argument is not used here; the tile reads its values from the property
            // store when the delayed refresh runs.
            WriteToLog("battery update received");
            // Marks the battery value as received for the resubscribe check in
            // SubscribeParameterCallback.
            m_receivedBatteryLevel = true;
            try
            {
                WriteToLog("Updating tile from BatteryUpdateReceived()");
                // With the same 500 ms delay used by the time callbacks, updates arriving close
                // together collapse into one tile refresh.
                DoDelayedTileUpdate(500);
            }
            catch (Exception ex)
            {
                WriteToLog("exception caught in BatteryUpdateReceived");
            }
        }

        /// <summary>
        /// IGearCallbackInterface talktime  received
        /// </summary>
        public void OnTalktimeReceived(string btAddress, uint talkTime)
        {
            WriteToLog("talktime received");
            // Talk time and playback time share one flag, so either of them satisfies the
            // resubscribe check.
            m_receivedTalkOrPlaybackTime = true;
            try
            {
                WriteToLog("Updating tile from OnTalktimeReceived()");
                DoDelayedTileUpdate(500);
            }
            catch (Exception ex)
            {
                WriteToLog("exception caught in OnTalktimeReceived");
            }
        }

        /// <summary>
        /// IGearCallbackInterface playback time received
        /// </summary>
        public void OnPlaybackTimeReceived(string btAddress, uint talkTime)
        {
            WriteToLog("playbacktime received");
            // Sets the same flag as OnTalktimeReceived.
            m_receivedTalkOrPlaybackTime = true;
            try
            {
                WriteToLog("Updating tile from OnPlaybackTimeReceived()");
                DoDelayedTileUpdate(500);
            }
            catch (Exception ex)
            {
                WriteToLog("exception caught in OnPlaybackTimeReceived");
            }
        }

        /// <summary>
        /// IGearCallbackInterface bluetooth connection dropped
        /// </summary>
        public void OnBluetoothConnectionDropped(string btAddress)
        {
            WriteToLog("Inside OnBluetoothConnectionDropped() " + btAddress);
            // Only the in-memory flag is cleared; the stored IsProtocolConnected property keeps
            // its value until UnInit or a power-off event resets it. With the flag false,
            // ConnectTimerCallback and Init no longer return early.
            m_isProtocolConnected = false;
            WriteToLog("Out from OnBluetoothConnectionDropped() " + btAddress);
        }

        /// <summary>
        /// bluetooth connection status 
        /// </summary>
        public void OnConnectStatus(string btAddress, int connectionstatus)
        {
            try
            {
                // Any non-zero status is handled as connected.
                if (connectionstatus == 0)
                {
                    // O is disconnected
                    if (m_reconnectionTries < MAX_RECONNECTION_TRIES)
                    {
                        // The counter grows only in ConnectTimerCallback. After Init it is 0; the
                        // first attempt makes it 1. Each status of 0 schedules another attempt 3 s
                        // later, until the status that follows the 20th attempt finds the count at
                        // 20 and stops. So each Init makes at most 20 Connect calls.
                        WriteToLog("trying to connect again, attempts so far: " + m_reconnectionTries);
                        InitiateConnectionWithDelay(CONNECTION_DELAY);
                    }
                    else
                    {
                        // No further attempt is scheduled; only a new Init resets the count.
                        WriteToLog("Attempted to connect " + m_reconnectionTries + " times, stopping");
                    }
                }
                else
                {
                    // Once this is set, later connect timers and Init calls return early.
                    m_isProtocolConnected = true;
                    m_gearDevice.SubscribeForNotifications();
                    // The callbacks that report these values set the three flags that are cleared
                    // next; SubscribeParameterCallback checks those flags.
                    m_gearDevice.GetInitialParams();
                    // Make sure that both of the parameter notifications are received. 
                    // Because of the network problem which happens, they are still here.
                    m_receivedBatteryLevel = false;
                    m_receivedTalkOrPlaybackTime = false;
                    m_chargenotificationreceived = false;
                    // Replaces any earlier check timer, so each connect has only one pending
                    // resubscribe check.
                    DisposeParameterTimer();
                    // next subscribross should be done after sometime
                    m_subscribeParameterTimer = new Timer(SubscribeParameterCallback, null,
                        SUBSCRIBE_PARAMETER_DELAY, -1);

                }
                // Runs on both branches, so the tile reflects every status report, including each
                // failed attempt.
                UpdateDeviceTile(m_btAddress);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and dropped, so a failure here cannot reach the native
                // caller.
                WriteToLog("exception caught in OnConnectStatus");
            }
        }

        /// <summary>
        /// callback to resubscribing parameter subscrins 
        /// Because of the protocol network problem, parameters might be
        /// lost when initializing, but the gear device
        /// 
        /// </summary>    
        private void SubscribeParameterCallback(object notneededobj)
        {
            // Fires once, 5 s after a successful connect. Because the timer is one-shot, this
            // resubscribes at most once per connect; if values are still missing afterwards, no
            // further check follows.
            lock (this)
            {
                WriteToLog("SubscribeParameterCallback called");
                // Both the gear device and the stored connection state are checked, so a
                // disconnect, power-off event or UnInit within the 5 s skips the retry.
                if (m_gearDevice != null && IsProtocolConnected())
                {
                    // Any one missing flag triggers a full resubscribe and a new request for all
                    // initial values.
                    if (!m_receivedBatteryLevel || !m_receivedTalkOrPlaybackTime || !m_chargenotificationreceived)
                    {
                        WriteToLog("SubscribeParameterCallback, resubscribing");
                        m_gearDevice.SubscribeForNotifications();
                        m_gearDevice.GetInitialParams();
                    }
                }
            }
        }
        /// <summary>
        /// Dispose parameter subscribtion timer.
        /// </summary>
        private void DisposeParameterTimer()
        {
            // Takes the lock itself because OnConnectStatus calls it without one; UnInit and
            // Dispose also call it.
            lock (this)
            {
                WriteToLog("DisposeParameterTimer");
                if (m_subscribeParameterTimer != null)
                {
                    m_subscribeParameterTimer.Dispose();
                    m_subscribeParameterTimer = null;
                }
            }
        }

        /// <summary>
        /// Returns 0 for null, empty, non-numeric or out-of-range input, because every parse
        /// exception is swallowed. For example "12" gives 12 and "abc" gives 0.
        /// </summary>
        public int GetIntFromString(string input)
        {
            int ret = 0;
            try
            {
                ret = Int32.Parse(input);
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// test if protocol is connected
        /// </summary>
        /// <returns>true, of protocol connected, false otherwise</returns>
        private Boolean IsProtocolConnected()
        {
            // True only when the low-level link reports connected and the stored
            // IsProtocolConnected value is non-zero; the in-memory m_isProtocolConnected flag is
            // not read.
            if (IsAudioConnected())
            {
                // Any non-zero stored value counts as connected here, while
                // GetTilePropsFromRegistry treats only 1 as connected.
                if (m_propHelper.GetIntProperty(m_btAddress, "IsProtocolConnected") == 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// set property in device
        /// </summary>
        public void SetPropertyInDevice(string propertyName, string propertyvalue)
        {
            // While disconnected, the setting is logged and dropped; the caller gets no error or
            // return value.
            if (!IsProtocolConnected())
            {
                WriteToLog("Device not connected, can not set the property " + propertyName);
                return;
            }

            WriteToLog("Setting the device property " + propertyName);
            // Parsed for every name, but BlueToothName uses the raw string, and
            // ResetFactorySetting and PowerOffDevice ignore the value. A non-numeric value sends
            // 0.
            int intvalue = GetIntFromString(propertyvalue);
            // A property name that matches no branch below is ignored.
            if (propertyName == "VoicePromptStatus")
            {
                m_gearDevice.VoicePromptsOnOff(intvalue);
            }
            else if (propertyName == "VoiceUIStatus")
            {
                m_gearDevice.VoiceUiOnOff(intvalue);
            }
            else if (propertyName == "MultiConnection")
            {
                m_gearDevice.SetMultiConnection(intvalue);
            }
            else if (propertyName == "RedialStatus")
            {
                m_gearDevice.RedialOnOff(intvalue);
            }
            else if (propertyName == "VoiceLanguage")
            {
                m_gearDevice.SetVoiceLanguage(intvalue);
            }
            else if (propertyName == "BlueToothName")
            {
                WriteToLog("Setting Bluetooth name to " + propertyvalue);
                m_gearDevice.SetBluetoothName(propertyvalue);
                // The result message from native code does not contain the name
                // So update all tile directly here.
                DoDelayedTileUpdate(100);
            }
            else if (propertyName == "ResetFactorySetting")
            {
                WriteToLog("Resetting to factory setting: " + m_btAddress);
                // The factory restore is followed 400 ms later by a native ResetDevice call from
                // ResetCallback.
                m_gearDevice.RestoreFactorySettings();
                // With the delay at 0, a power-off event during the reset does not schedule a
                // native uninit.
                m_unInitDelayTime = 0;
                DoDelayedReset(400);
            }
            else if (propertyName == "PowerOffDevice")
            {
                WriteToLog("Power off: " + m_btAddress);
                // Set before the power-off request, so when the device's power-off event reaches
                // OnPowerOffEventReceived, the native uninit is scheduled 800 ms later instead of
                // 700.
                m_unInitDelayTime = 800;
                m_gearDevice.PowerOffDevice();
            }
        }

        #endregion

        #region Util methods

        /// <summary>
        /// returns tiles url based on the tile type, and type of device 
        /// </summary>
        private string GetTileURL(string deviceType, string tileidenti)
        {
            // Maps a device type name to a settings page path with tileidenti appended as the
            // query string. For example "Guru" with "x" gives "/Pages/GuruSettingsView.xaml?x"; an
            // unknown name returns null.
            string tileurl = null;
            if (deviceType == "Kuikka")
            {
                tileurl = "/Pages/KuikkaSettingsView.xaml?" + tileidenti;
            }
            else if (deviceType == "Peltori")
            {
                tileurl = "/Pages/PeltoriSettingsView.xaml?" + tileidenti;
            }
            else if (deviceType == "Hendrix")
            {
                tileurl = "/Pages/HendrixSettingsView.xaml?" + tileidenti;
            }
            else if (deviceType == "Marley")
            {
                tileurl = "/Pages/MarleySettingsView.xaml?" + tileidenti;
            }
            else if (deviceType == "Guru")
            {
                tileurl = "/Pages/GuruSettingsView.xaml?" + tileidenti;
            }
            else if (deviceType == "Angel")
            {
                tileurl = "/Pages/AmandaSettingsView.xaml?" + tileidenti;
            }
            else if (deviceType == "Amanda")
            {
                tileurl = "/Pages/AngelSettingsView.xaml?" + tileidenti;
            }
            return tileurl;
        }

        /// <summary>
        /// Gets the tile associated props from the registry
        /// </summary>
        private void GetTilePropsFromRegistry(string btAddress, ref TileProps props)
        {
            // Fills the caller's props from the property store for the given address; every value
            // is read fresh on each call.
            props.IsCharging = m_propHelper.GetIntProperty(btAddress, "ChargingStatus");
            // Both connection flags are true only for a stored value of exactly 1.
            props.IsConnected = (m_propHelper.GetIntProperty(btAddress, "IsProtocolConnected") == 1);
            props.IsDeviceConnected = (m_propHelper.GetIntProperty(btAddress, "IsConnected") == 1);
            props.DeviceType = m_propHelper.GetStringProperty(btAddress, "DeviceType");
            props.BatteryLevel = m_propHelper.GetIntProperty(btAddress, "BatteryLevel");
            props.BtAddress = btAddress;
            props.PlayBackTime = m_propHelper.GetIntProperty(btAddress, "PlayBackTime");
            props.TalkTime = m_propHelper.GetIntProperty(btAddress, "TalkTime");
            props.DeviceName = m_propHelper.GetStringProperty(btAddress, "BlueToothName");
            // The stored integer is cast straight to DeviceColor without a range check.
            props.ProductColor = (DeviceColor)m_propHelper.GetIntProperty(btAddress, "ProductColor");
            props.Guid = m_propHelper.GetStringProperty(btAddress, "Guid");
            props.Nickname = m_propHelper.GetStringProperty(btAddress, "Nickname");
            props.Type = m_propHelper.GetStringProperty(btAddress, "Type");
            // Falls back to the DeviceName property when no BlueToothName is stored or it is
            // empty.
            if (string.IsNullOrEmpty(props.DeviceName))
            {
                props.DeviceName = m_propHelper.GetStringProperty(btAddress, "DeviceName");
            }
        }

        /// <summary>
        /// Update the device tile based on the device type, and the tile type.
        /// </summary>
        /// <param name="deviceAddress"></param>
        public void UpdateDeviceTile(string deviceAddress)
        {
            try
            {
                // The lock is static, so tile updates from every instance, one per device, run one
                // at a time as they all write the same tile id.
                lock (lockApplicationTileUpdate)
                {
                    // Same GUID that UpdateAccessoryApplicationTile writes to.
                    Guid tilerefguid = new Guid("{2fa58039-a6ea-4421-b5c6-9ffac0c3ec3d}");
                    TileProps tileprops = new TileProps();
                    
                    GetTilePropsFromRegistry(deviceAddress, ref tileprops);

                    AccessoryTile tile = new AccessoryTile();
                    // Builds the single-device template from the freshly read properties.
                    string template = tile.GetTileTemplate(tileprops);
                    WriteToLog("******** Updating tile, uri=" + tileprops.TileUrl + 
                        "  IsConnected = " + tileprops.IsConnected);
                    m_propHelper.UpdateAppTile(tilerefguid, template);
                    // After the single-device template, the combined template for every listed
                    // device is written to the same tile GUID.
                    UpdateAccessoryApplicationTile();
                }
            }
            catch (Exception e)
            {
                // All failures are logged and swallowed, so the tile stays as it was and callers
                // never see the error.
                WriteToLog("Exception caught in UpdateAccessoryApplicationTile");
            }
        }

        /// <summary>
        /// Reads properties for every device the helper lists, including this one; a null list
        /// produces a template from an empty array. It takes no lock itself, though
        /// UpdateDeviceTile calls it inside the static tile lock.
        /// </summary>
        public void UpdateAccessoryApplicationTile()
        {
            IList<String> devices = m_propHelper.GetDevices();
            List<TileProps> tilepropslist = new List<TileProps>();

            if (devices != null)
            {
                foreach (string btaddress in devices)
                {
                    TileProps tileprops = new TileProps();
                    GetTilePropsFromRegistry(btaddress, ref tileprops);
                    tilepropslist.Add(tileprops);
                }
            }

            AccessoriesAppTile tile = new AccessoriesAppTile();
            string template = tile.GetTileTemplate(tilepropslist.ToArray());
            Guid tilerefguid = new Guid("{2fa58039-a6ea-4421-b5c6-9ffac0c3ec3d}");
            m_propHelper.UpdateAppTile(tilerefguid, template);
        }

        #endregion

        #region Key event handling

        /// <summary>
        /// For callback Id
        /// </summary>
        enum CallbackId
        {
            KEY_EVENT,
        };

        /// <summary>
        /// thread callback parameters, one message at the time is delievered to
        /// callback thread
        /// </summary>
        struct IGearCallbackThreadParameters
        {
            /// <summary>
            /// Carries one message per thread; CallbackId has a single value, so only key events
            /// use this path.
            /// </summary>
            public CallbackId callbackId;
            public int keyEvent;
        };

        /// <summary>
        /// Each key event gets its own new thread, so the phone action does not run on the thread
        /// that delivered the callback; the struct is boxed into the Start argument.
        /// </summary>
        public void ReceivedKeyEvent(string btAddress, int key)
        {
            try
            {
                // Form a IGearCallbackThructure
                IGearCallbackThreadParameters parameters;
                parameters = new IGearCallbackThreadParameters();
                parameters.callbackId = CallbackId.KEY_EVENT;
                parameters.keyEvent = key;

                // Creat a thread and send parameters
                Thread thread = new Thread(IGearCallbackThread);
                thread.Start(parameters);
            }
            catch (Exception ex)
            {
                WriteToLog("exception caught in ReceivedKeyEvent");
            }
        }

        /// <summary>
        /// Charge notification received
        /// </summary>
        /// <param name="btAddress"></param>
        public void ChargeNotificationReceived(string btAddress)
        {
            WriteToLog("charge notification received");
            // Marks the charge notification as received for the resubscribe check.
            m_chargenotificationreceived = true;
            try
            {
                // Refreshes immediately without the 500 ms debounce, and uses this instance's
                // address rather than the btAddress argument.
                UpdateDeviceTile(m_btAddress);
            }
            catch
            {
                WriteToLog("exception caught in ChargeNotificationReceived");
            }
        }

        /// <summary>
        /// thread callback for IGearCallbackInterface
        /// </summary>
        /// <param name="obj"></param>
        public void IGearCallbackThread(Object obj)
        {
            IGearCallbackThreadParameters parameters;
            try
            {
                // Locking on this instance makes key handling wait for timer replacements, UnInit
                // and other key threads. Two quick presses run one after the other, in whatever
                // order their threads get the lock.
                lock (this)
                {
                    WriteToLog("IGearCallbackThread called");
                    // Unboxing cast: any other object type throws InvalidCastException, which is
                    // caught and logged.
                    parameters = (IGearCallbackThreadParameters)obj;
                    if (parameters.callbackId == CallbackId.KEY_EVENT)
                    {
                        HandleKeyEventUpdate(parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog("exception caught in IGearCallbackThread");
            }
        }

        /// <summary>
        /// Handle key event update
        /// </summary>
        private void HandleKeyEventUpdate(IGearCallbackThreadParameters threadParams)
        {
            WriteToLog("received key event " + threadParams.keyEvent.ToString() +  " for " + m_btAddress);
            // Key code 2 reads Button1LongPressAction and code 3 reads Button1DoublePressAction;
            // any other code is ignored.
            if (threadParams.keyEvent == LCIFMSG_BTAA_MYOWNKEY_LONG_PRESS)
            {
                // Long Press
                string phoneNumber =
                    m_propHelper.GetStringProperty(m_btAddress, "Button1LongPressAction");
                HandleKeyEvent(phoneNumber);
            }
            else if (threadParams.keyEvent == LCIFMSG_BTAA_MYOWNKEY_DOUBLE_PRESS)
            {
                // Double Press
                string phoneNumber =
                    m_propHelper.GetStringProperty(m_btAddress, "Button1DoublePressAction");
                HandleKeyEvent(phoneNumber);
            }
        }

        /// <summary>
        /// Handle the key press action
        /// </summary>
        /// <param name="pressAction"></param>
        private void HandleKeyEvent(string pressAction)
        {
            // The action string has the form name#argument. For example "Call#123 456" splits into
            // "Call" and "123 456", then dials. "Reject" rejects the call, and any other name,
            // including an empty string, does nothing.
            if (pressAction != null)
            {
                string[] action = pressAction.Split(new char[] { '#' });
                if (action[0] == "Call")
                {
                    // A Call with no non-blank text after # is ignored without logging.
                    if (action.Length > 1 && action[1] != null && action[1].Trim() != String.Empty)
                    {
                        WriteToLog("calling " + action[1]);
                        Dial(action[1]);
                    }
                }
                else if (action[0] == "Reject")
                {
                    WriteToLog("rejecting call");
                    RejectCall();
                }
            }
        }
        #endregion

        #region Phone util methods

        /// <summary>
        /// Wrapper method to dial using Phone library utlility class.
        /// </summary>
        /// <param name="phoneNumber"></param>
        private void Dial(String phoneNumber)
        {
            // ShowDummyToast has an empty body, so this line has no effect.
            ShowDummyToast("dialing from OBA..");
            bool bInternational = false;
            // Trace: "+12 (34) 567-89" loses its parentheses, dashes and spaces to become
            // "+123456789"; the leading plus then sets the international flag and leaves
            // "123456789".
            phoneNumber = phoneNumber.Trim();
            phoneNumber = phoneNumber.Replace("(", ""); ;
            phoneNumber = phoneNumber.Replace(")", ""); ;
            phoneNumber = phoneNumber.Replace("-", ""); ;
            phoneNumber = phoneNumber.Replace(" ", ""); ;

            if (phoneNumber.StartsWith("+"))
            {
                bInternational = true;
                // TrimStart removes every leading plus sign, not just the first.
                phoneNumber = phoneNumber.TrimStart(new char[1] { '+' });
            }
            Cellular.GetInstance().Dial(phoneNumber, bInternational);
        }

        /// <summary>
        /// Wrapper method to SendSMS using Phone library utlility class.
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="textMessage"></param>
        private void SendSMS(String phoneNumber, String textMessage)
        {
            ShowDummyToast("sending sms from OBA..");
            // Number and text are passed on as given, without the cleanup Dial applies.
            NokiaFrameworkOBAWinPRT.Cellular.GetInstance().SendSMS(phoneNumber, textMessage);
        }

        private void RejectWithSMS(string message)
        {
            ShowDummyToast("rejecting with sms from OBA..");
            Cellular.GetInstance().RejectWithSMS(message);
        }

        private void RejectCall()
        {
            ShowDummyToast("rejecting call from OBA..");
            Cellular.GetInstance().RejectCall();
        }
        #endregion
  
        #region Internal functions
        /// <summary>
        /// internal function to write log message
        /// </summary>
        private void WriteToLog(String info)
        {
            // Never throws. When no logger instance exists, nothing is written; otherwise memory
            // statistics are logged after every message.
            try
            {
                if(CEtwLogging.Instance() != null)
                {
                    CEtwLogging.Instance().ObaInfo(info);
                    CEtwLogging.Instance().MemStats();
                }
            }
            catch (Exception e)
            {
            }
        }

        public Boolean IsAudioConnected()
        {
            // Reads the low-level link state from the stored ConnectionStatus property; this is
            // separate from the protocol state kept by m_isProtocolConnected and the
            // IsProtocolConnected property.
            int status = m_propHelper.GetIntProperty(m_btAddress, "ConnectionStatus");
            if (status == (int)NokiaFrameworkOBAWinPRT.lciXConnectionStatusType.lciXConnectedStatus)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Timer call back that does the actual connect
        /// </summary>
        private void ConnectTimerCallback(object notneededobj)
        {
            try
            {
                // Returns without counting an attempt and without scheduling another, so the retry
                // chain ends until Init is called again.
                if (!IsAudioConnected()){
                    WriteToLog("Inside ConnectTimerCallback, but lowlevel connection dropped");
                    return;
                }

                // A late timer after a successful connect does nothing.
                if (m_isProtocolConnected)
                {
                    WriteToLog("Inside ConnectTimerCallback, but protocol is already connected");
                    return;
                }

                if (m_gearDevice == null)
                {
                    WriteToLog("Inside ConnectTimerCallback, but no gear device");
                    return;
                }
                // The attempt is counted before Connect, so a Connect that throws still uses up
                // one of the 20 tries.
                m_reconnectionTries++;
                m_gearDevice.Connect();
            }
            catch (Exception ex)
            {
                WriteToLog("Exception in ConnectTimerCallback");
            }
        }

        /// <summary>
        /// Dispose connect timer.
        /// </summary>
        private void DisposeConnectTimer()
        {
            // Has no lock of its own. InitiateConnectionWithDelay, UnInit (under the lock) and
            // Dispose call it.
            if (m_connectTimer != null)
            {
                m_connectTimer.Dispose();
                m_connectTimer = null;
            }
        }

        /// <summary>
        /// Dispose m_propHelper.
        /// </summary>
        private void DisposePropHelper()
        {
            if (m_propHelper != null)
            {
                m_propHelper.Dispose();
                m_propHelper = null;
            }
        }

        /// <summary>
        /// Dispose m_gearDevice.
        /// </summary>
        private void DisposeGearDevice()
        {
            if (m_gearDevice != null)
            {
                m_gearDevice.Dispose();
                m_gearDevice = null;
            }
        }

        /// <summary>
        /// Init the connection attempt with some delay
        /// </summary>
        private void InitiateConnectionWithDelay(int delay)
        {
            // Replaces any pending attempt, so at most one connect timer is pending at a time.
            DisposeConnectTimer();
            m_connectTimer = new Timer(ConnectTimerCallback, null, delay, -1);
        }

        /// <summary>
        /// Init the gear device.
        /// </summary>
        public void Init()
        {
            // Calling Init again while connected neither resets the retry count nor re-initialises
            // the native object.
            if (m_isProtocolConnected)
            {
                return;
            }
            // The native device is created once and reused on later Init calls; this instance is
            // passed to it as the callback interface.
            if (m_gearDevice == null)
            {
                m_gearDevice = new NokiaFrameworkOBAWinPRT.CAudioGearDevice(m_btAddress, m_deviceType, this);
            }
            // Each Init gives a fresh budget of 20 connect attempts.
            m_reconnectionTries = 0;
            m_isProtocolConnected = false;            
            m_gearDevice.Init();

            // The first attempt runs 1 s after the native Init.
            InitiateConnectionWithDelay(INITIAL_CONNECTION_DELAY);
        }

        /// <summary>
        /// UnInit function.
        /// </summary>
        public void UnInit()
        {
            // Stops pending connect and resubscribe timers and marks the protocol disconnected,
            // both in memory and in the property store, before refreshing the tile. It calls no
            // native UnInit and keeps the gear device, so a later Init reuses it. Tile, power-off
            // and reset timers are left running.
            lock (this)
            {
                m_isProtocolConnected = false;
                DisposeConnectTimer();
                DisposeParameterTimer();
                WriteToLog("Updating tile from UnInit()");
                m_propHelper.SetIntProperty(m_btAddress, "IsProtocolConnected", 0);
                UpdateDeviceTile(m_btAddress);
            }
        }

        /// <summary>
        /// Empty body, so every toast call in the phone helpers has no effect.
        /// </summary>
        public void ShowDummyToast(String msg)
        {
        }
        #endregion

        /// <summary>
        /// Delay used by OnPowerOffEventReceived unless SetPropertyInDevice has changed it.
        /// </summary>
        private const int DEFAULT_UNINIT_DELAY_TIME = 700;

        #region Constants
        /// <summary>
        /// Key codes compared in HandleKeyEventUpdate to pick the long-press or double-press
        /// action.
        /// </summary>
        private const int LCIFMSG_BTAA_MYOWNKEY_LONG_PRESS = 2;
        private const int LCIFMSG_BTAA_MYOWNKEY_DOUBLE_PRESS = 3;
        #endregion

        /// <summary>
        /// reset timer
        /// </summary>
        private void DisposeResetTimer()
        {
            // Takes the lock itself; DoDelayedReset also holds it when calling, which works
            // because the lock is re-entrant.
            lock (this)
            {
                if (m_resetTimer != null)
                {
                    m_resetTimer.Dispose();
                    m_resetTimer = null;
                }
            }
        }

        /// <summary>
        /// Do delayed reset 
        /// </summary>
        public void DoDelayedReset(int delay)
        {
            // Replaces any pending reset; the only caller shown is the factory-reset branch, with
            // 400 ms.
            lock (this)
            {
                DisposeResetTimer();
                m_resetTimer = new Timer(ResetCallback, null, delay, -1);
            }
        }

        /// <summary>
        /// reset callback
        /// </summary>
        private void ResetCallback(object notneededobj)
        {
            WriteToLog("Inside ResetCallback()");
            // Runs on a thread-pool thread once the reset delay expires.
            m_gearDevice.ResetDevice();
        }
    }
}
