/*
 * Contracts for health monitors: a factory builds a monitor collection from the SDK state, and
 * that collection reports whether its monitors are ok.
 */
using Cysarex.Mobile.Analytics.Utils;

namespace Cysarex.Mobile.Analytics.QueueProcessing.SystemMonitors
{
    public interface IMonitor
    {
        string GetMonitorName();
        bool isOk();
    }

    public interface IMonitorFactory
    {
        IWTMonitorCollection createMonitorCollection(WTSDKState dcsState);
    }

    public interface IWTMonitorCollection
    {
        bool areMonitorsOk();
    }
}
