/*
 * Chooses a platform monitor set and checks whether conditions allow sending.
 * AbstractMonitorFactory picks a factory from the OS major version, stores it in a static field,
 * and each call returns a new collection from it. areMonitorsOk polls every monitor in a
 * collection and reports true only when all of them pass. The WP7 set checks network availability;
 * the WP8 set checks network availability and battery charge.
 */
using System;
using System.Collections.Generic;
using Cysarex.Mobile.Analytics.Utils;
using Windows.Phone.Devices.Power;
using System.Net.NetworkInformation;

namespace Cysarex.Mobile.Analytics.QueueProcessing.SystemMonitors
{
    public class AbstractMonitorFactory {

        private static object padLock = new object();

        private static IMonitorFactory _factory;

        public static IWTMonitorCollection createMonitorCollection(WTSDKState dcsState) {
            // Version detection runs only while _factory is null; after the first call, the stored
            // factory is reused.
            if (_factory == null) {
                // Major version 8 selects the WP8 factory and 7 the WP7 one; any other version
                // falls through to the WP8 default below.
                if (Environment.OSVersion.Version.Major == 8) {
                    _factory = new WTWP8MonitorFactory();
                    return _factory.createMonitorCollection(dcsState);
                }

                if (Environment.OSVersion.Version.Major == 7) {
                    _factory = new WTWP7MonitorFactory();
                    return _factory.createMonitorCollection(dcsState);
                }
            }

            //default: WP8
            if (_factory == null) {
                _factory = new WTWP8MonitorFactory();
            }
            return _factory.createMonitorCollection(dcsState);
        }
    }

    // The main class that acts like a collection, that the TaskExe can hold onto and more easily loop thru UP
    internal class WTWP7StandardMonitors : IWTMonitorCollection {
        internal List<IMonitor> _monitorCheckers = new List<IMonitor>();

        public WTWP7StandardMonitors() {
            _monitorCheckers.Add(new WP7NetRechablityMonitorStd());
        }

        public Boolean areMonitorsOk() {
            // Starts true, so a null or empty monitor list counts as passing.
            bool returnAll = true;
            if (_monitorCheckers != null && _monitorCheckers.Count > 0)
                foreach (IMonitor monitor in _monitorCheckers) {
                    // Every monitor is polled even after one fails, so each failing monitor gets
                    // its own log line.
                    bool monitorStatus = monitor.isOk();
                    // Once returnAll is false it stays false; otherwise it takes this monitor's
                    // result.
                    returnAll = returnAll ? monitorStatus : false;
                    if (!monitorStatus) {
                        WTLogger
                            .i("WTWP7StandardMonitors: monitor("
                                + monitor.GetMonitorName() + ") returned false.");
                    }
                }
            return returnAll;
        }
    }


    public class WP7NetRechablityMonitorStd : IMonitor {
        #region IMonitor Members

        public String GetMonitorName() {
            return "WP7NetRechablityMonitorStd";
        }
        //IMonitor low-level IsNetworkAvailable call
        public Boolean isOk() {
            // Reports whether any network connection is available, not whether the collection
            // server answers.
            return NetworkInterface.GetIsNetworkAvailable();
        }
        #endregion
    }


    internal class WTWP7MonitorFactory : IMonitorFactory {

        public IWTMonitorCollection createMonitorCollection(WTSDKState dcsState) {
            return new WTWP7StandardMonitors();
        }
    }

    class WP8BatteryMonitor : IMonitor
    {
        /// <summary>
        /// Kept so the threshold is read from the live config on each check instead of being copied
        /// once.
        /// </summary>
        private WTSDKState _dcsState;
        
        public WP8BatteryMonitor(WTSDKState dcsState)
        {
            _dcsState = dcsState;

        }

        #region IMonitor Members

        public string GetMonitorName()
        {
            return "WP8BatteryMonitor";
        }

        /// <summary>
        /// Fails only when the charge is strictly below wt_dc_charge_threshold_minimum: with a
        /// minimum of 20, a charge of 19 fails and 20 passes.
        /// </summary>
        public bool isOk()
        {
            //blindly thinking someone might change the min value on the fly, like if the condition is deemed
            //to be getting critical for some reason.
            if(Battery.GetDefault().RemainingChargePercent<_dcsState.WTConfig.wt_dc_charge_threshold_minimum) {
                return false;
            }
            return true;
        }

        #endregion
    }


    public class WP8NetRechablityMonitorStd : IMonitor
    {
        #region IMonitor Members

        public string GetMonitorName()
        {
            return "WP8NetRechablityMonitorStd";
        }

        //IMonitor low-level WP8 IsNetworkAvailable call 
        public bool isOk()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        #endregion
    }

    class WTWP8MonitorFactory : IMonitorFactory
    {

        #region IMonitorFactory Members

        public IWTMonitorCollection createMonitorCollection(WTSDKState dcsState)
        {
            return new WTWP8StandardMonitors(dcsState);
        }

        #endregion
    }

    // The main class that acts like a collection, that the TaskExe can hold onto and more easily loop thru UP
    internal class WTWP8StandardMonitors : IWTMonitorCollection{

        internal List<IMonitor> _monitorCheckers = new List<IMonitor>();

        /// <summary>
        /// The network monitor is added first, then the battery monitor; both run on every check.
        /// </summary>
        public WTWP8StandardMonitors(WTSDKState dcsState){
            _monitorCheckers.Add(new WP8NetRechablityMonitorStd());
            _monitorCheckers.Add(new WP8BatteryMonitor(dcsState));
        }

        public bool areMonitorsOk() {
            bool returnAll  = true;
            if(_monitorCheckers != null && _monitorCheckers.Count >0)
                foreach (IMonitor monitor in _monitorCheckers){
                    bool monitorStatus = monitor.isOk();
                    // Same fold as the WP7 set: the result is true only if every monitor returned
                    // true.
                    returnAll = returnAll ? monitorStatus : false;
                    if (!monitorStatus) {
                        WTLogger.i("WTWP8StandardMonitors: monitor(" + monitor.GetMonitorName() + ") returned false.");
                    }
                }
            return returnAll;
        }
    }
}
