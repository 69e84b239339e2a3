using com.tortatra.sync.client.engine.pim.api;
using System.Windows.Threading;

namespace com.tortatra.service.sync
{
    /// <summary>
    /// Delivers sync progress messages on the given Dispatcher, so a UI listener can update
    /// controls directly. Only one listener is supported, since unregister takes no argument.
    /// </summary>
    public interface ISyncObserver
    {
        /**
         * Register a new listener to be notified if the sync state has something.
         *
         * @param a_Dispatcher
         * 		the dispatcher used to call the listener
         * @param a_SyncObserverDelegate
         * 		the listener to be called
         */
        void registerSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate);

        /**
         * Register a new listener to be notified if the sync state has something.
         *
         * @param a_Dispatcher
         * 		the dispatcher used to call the listener
         * @param a_SyncObserverDelegate
         * 		the listener to be called
         * @param getOldData
         * @param a_SyncType
         * 		the sync type
         */
        void registerSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate, bool getOldData, int a_SyncType);

        /**
         * Unregister the sync listener.
         */
        void unregisterSyncObserver();

    }
    /// <summary>
    /// Called on the Dispatcher that was given when the listener was registered.
    /// </summary>
    public delegate void SyncObserverDelegate(ObserverMessage theEvent);
}
