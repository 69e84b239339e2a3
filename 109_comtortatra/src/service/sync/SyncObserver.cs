/*
 * Receives sync broadcast intents and turns each one into an ObserverMessage. The message data
 * dictionary is keyed by the MESSAGE_* constants, and the message goes to every registered
 * listener through that listener's Dispatcher. The constructor subscribes to the four sync
 * actions; unregisterSyncObserver detaches the observer from the context again.
 * registerSyncListener chooses whether stored messages are replayed to a new listener, and it sets
 * the sync type that picks the wording of the suspending step. sendMessage appends each message to
 * mLastMessages before dispatch and removes it again afterwards.
 */
using System;
using System.Collections.Generic;
using com.tortatra.app;
using com.tortatra.basis;
using System.Windows.Threading;
using com.tortatra.service.sync;
using PhoneBackupPrefDatabase;

namespace com.tortatra.service.sync
{
    /// <summary>
    /// Observes the sync intents and forwards them as messages to the registered listeners.
    /// </summary>
    public class SyncObserver : IIntentReceiver, ISyncObserver
    {
        #region Constants
        private const String TAG = "SyncObserver - ";

        /// <summary>
        /// The message data key for the sync state
        /// </summary>
        public const String MESSAGE_SYNC_STATE = "SyncState";

        /// <summary>
        /// The message data key for the current sync step
        /// </summary>
        public const String MESSAGE_SYNC_STEP = "SyncStep";

        /// <summary>
        /// The message data key for the sync status
        /// </summary>
        public const String MESSAGE_SYNC_STATUS = "SyncStatus";

        /// <summary>
        /// The message data key for the relaunch indicator indicating that another sync is needed at the end of current sync
        /// </summary>
        public const String MESSAGE_RELAUNCH_AT_END = "RelaunchAtEnd";

        /// <summary>
        /// Integer return code, read from the "syncretcode" extra of terminated and cannot-start
        /// intents (0 when absent).
        /// </summary>
        public const String MESSAGE_SYNC_ERROR = "SyncError";

        /// <summary>
        /// Item name, read from "itemname" for states 4 and 5.
        /// </summary>
        public const String MESSAGE_ITEM_NAME = "ItemName";

        /// <summary>
        /// Item count, stored as int; it is cast down from the long "itemcount" extra.
        /// </summary>
        public const String MESSAGE_ITEMS_COUNT = "ItemsCount";

        /// <summary>
        /// Index of the current item, kept as a long, unlike ItemsCount.
        /// </summary>
        public const String MESSAGE_ITEM_CURRENT = "ItemCurrent";

        /// <summary>
        /// Total size as a long, from the "size" extra.
        /// </summary>
        public const String MESSAGE_SIZE_TOTAL = "SizeTotal";

        /// <summary>
        /// Bytes done so far for the current item, from "currentsize".
        /// </summary>
        public const String MESSAGE_SIZE_CURRENT = "SizeCurrent";

        /// <summary>
        /// Database id, cast to int from the long "databaseid" extra.
        /// </summary>
        public const String MESSAGE_DATABASE_ID = "DatabaseId";

        /// <summary>
        /// Only RESTORE and BACKUP change the suspending step text; UNKNOWN and 2WAY both produce
        /// "sync_sync_suspending".
        /// </summary>
        public const int SYNC_TYPE_UNKNOWN = 0;
        public const int SYNC_TYPE_BACKUP = 1;
        public const int SYNC_TYPE_RESTORE = 2;
        public const int SYNC_TYPE_2WAY = 3;
        #endregion

        /// <summary>
        /// The listener interface for receiving sync messages.
        /// </summary>
        public class SyncObserverListener
        {
            /// <summary>
            /// The dispatcher whose thread runs the delegate for every message sent to this
            /// listener.
            /// </summary>
            private Dispatcher mDispatcher;
            /// <summary>
            /// The delegate is invoked with the ObserverMessage as its only argument.
            /// </summary>
            private SyncObserverDelegate mSyncObserverDelegate;

            public Dispatcher Dispatcher
            {
                get
                {
                    return mDispatcher;
                }
            }

            public SyncObserverDelegate SyncObserverDelegate
            {
                get
                {
                    return mSyncObserverDelegate;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SyncObserverListener"/> class.
            /// </summary>
            /// <param name="a_Dispatcher">The handler which will receive the messages.</param>
            public SyncObserverListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate)
            {
                // The pair is fixed for the listener's lifetime. unregisterSyncListener finds a
                // listener by matching both values.
                mDispatcher = a_Dispatcher;
                mSyncObserverDelegate = a_SyncObserverDelegate;
            }
        }

        #region Member variables

        /// <summary>
        /// The application context instance.
        /// </summary>
        private Context mContext;

        /// <summary>
        /// The observer listeners.
        /// </summary>
        private List<SyncObserverListener> mObserverDelegates;
        /// <summary>
        /// Holds messages for replay to new listeners. sendMessage appends one and then removes the
        /// last entry, so each call leaves the list at its earlier length.
        /// </summary>
        private List<ObserverMessage> mLastMessages;
        /// <summary>
        /// Overwritten by every registerSyncListener call that has a non-null delegate, and reset
        /// to UNKNOWN by every unregisterSyncListener call.
        /// </summary>
        private int mSyncType;
        /// <summary>
        /// Item count from the latest state 12 or 13 intent. A value of zero makes that intent
        /// produce no message at all.
        /// </summary>
        private int mContactCount;

        #endregion // Member variables

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncObserver"/> class.
        /// </summary>
        /// <param name="a_Context">The current application <see cref="Context"/>.</param>
        public SyncObserver(Context a_Context)
        {
            mContext = a_Context;
            mLastMessages = new List<ObserverMessage>();
            mSyncType = SYNC_TYPE_UNKNOWN;

            // Register the intent receiver for sync messages
            IntentFilter filter = new IntentFilter(SyncCoreServices.ACTION_SYNC_TERMINATED);

            filter.AddAction(SyncCoreServices.ACTION_SYNC_STATE);
            filter.AddAction(SyncCoreServices.ACTION_SYNC_CANNOT_START);
            filter.AddAction(SyncCoreServices.ACTION_SYNC_STARTED);

            // Registers this object with the context for the filter's four actions;
            // unregisterSyncObserver undoes it.
            mContext.registerIntentReceiver(this, filter);
            mObserverDelegates = new List<SyncObserverListener>();
        }

        /// <summary>
        /// Receive the sync intent.
        /// </summary>
        /// <param name="a_Intent">The intent structure.</param>
        public virtual void onReceiveIntent(Intent a_Intent)
        {
            if (BAppConfig.DEBUG)
            {
                Log.v("PHONEBACKUP_SRV", "SyncObserver - onReceiveIntent " + a_Intent.getAction());
            }
            // States that the switch does not list keep this empty step, yet their message is
            // still sent with its SyncState.
            String step = "";
            // Stays -1 when the "syncstate" extra is missing. That value matches no case, so the
            // message carries SyncState -1 and an empty step.
            int syncState = -1;
            // Becomes false only for an action outside the four expected ones, and then nothing is
            // sent.
            bool useBadge = true;
            ObserverMessage observerMessage = new ObserverMessage();
            // String == in C# compares contents, so an equal action string matches even when it is
            // a different instance.
            if (a_Intent.getAction() == SyncCoreServices.ACTION_SYNC_STATE)
            {
                syncState = a_Intent.getIntExtra("syncstate", -1);
                observerMessage.data.Add(MESSAGE_SYNC_STATE, syncState);
                switch (syncState)
                {
                    // Example: itemcount 25 gives a message with SyncState 12, ItemsCount 25,
                    // DatabaseId, SizeTotal and step "sync_send_item". Itemcount 0 returns before
                    // anything is sent.
                    case 12:
                        // Casting the long count to int truncates it in the default unchecked
                        // context.
                        mContactCount = (int)a_Intent.getLongExtra("itemcount", 0);
                        if (mContactCount == 0) {
                            return;
                        }
                        observerMessage.data.Add(MESSAGE_ITEMS_COUNT, mContactCount);
                        observerMessage.data.Add(MESSAGE_DATABASE_ID, (int)a_Intent.getLongExtra("databaseid", 0));
                        observerMessage.data.Add(MESSAGE_SIZE_TOTAL, a_Intent.getLongExtra("size", 0L));
                        step = "sync_send_item";
                        break;
                    // Same handling as state 12, but the step names the receiving direction.
                    case 13:
                    	mContactCount = (int)a_Intent.getLongExtra("itemcount", 0);
                        if (mContactCount == 0) {
                            return;
                        }
                        observerMessage.data.Add(MESSAGE_ITEMS_COUNT, mContactCount);
                        observerMessage.data.Add(MESSAGE_DATABASE_ID, (int)a_Intent.getLongExtra("databaseid", 0));
                        observerMessage.data.Add(MESSAGE_SIZE_TOTAL, a_Intent.getLongExtra("size", 0L));
                        step = "sync_receive_item";
                        break;
                    // Per-item progress. A listener can compute a percentage from SizeCurrent /
                    // SizeTotal or from ItemCurrent / ItemsCount.
                    case 4: // item has been sent
                        observerMessage.data.Add(MESSAGE_ITEM_NAME, a_Intent.getStringExtra("itemname"));
                        observerMessage.data.Add(MESSAGE_SIZE_TOTAL, a_Intent.getLongExtra("size", 0));
                        observerMessage.data.Add(MESSAGE_SIZE_CURRENT, a_Intent.getLongExtra("currentsize", 0));
                        observerMessage.data.Add(MESSAGE_ITEMS_COUNT, (int)a_Intent.getLongExtra("itemcount", 0));
                        observerMessage.data.Add(MESSAGE_ITEM_CURRENT, a_Intent.getLongExtra("currentitem", 0));
                        observerMessage.data.Add(MESSAGE_DATABASE_ID, (int)a_Intent.getLongExtra("databaseid", 0));
                        step = "sync_send_item";
                        break;   
                    case 5: // item has been received
                        observerMessage.data.Add(MESSAGE_ITEM_NAME, a_Intent.getStringExtra("itemname"));
                        observerMessage.data.Add(MESSAGE_SIZE_TOTAL, a_Intent.getLongExtra("size", 0));
                        observerMessage.data.Add(MESSAGE_SIZE_CURRENT, a_Intent.getLongExtra("currentsize", 0));
                        observerMessage.data.Add(MESSAGE_ITEMS_COUNT, (int)a_Intent.getLongExtra("itemcount", 0));
                        observerMessage.data.Add(MESSAGE_ITEM_CURRENT, a_Intent.getLongExtra("currentitem", 0));
                        observerMessage.data.Add(MESSAGE_DATABASE_ID, (int)a_Intent.getLongExtra("databaseid", 0));
                        step = "sync_reveive_item";
                        break;
                    // States 0, 18, 1, 2 and 11 carry no extras, only a fixed step name; 18 and 11
                    // share the same name.
                    case 0:
                        step = "sync_initializing";
                        break;
                    case 18:
                        step = "sync_checking_differences";
                        break;
                    case 1:
                        step = "sync_connecting";
                        break;
                    case 2:
                        step = "sync_authenticating";
                        break;                        
                    case 11:
                        step = "sync_checking_differences";
                        break;
                    // Uses the type from the latest registration. For example, a listener
                    // registered with SYNC_TYPE_BACKUP sees "sync_backup_suspending".
                    case 6:
                        if (mSyncType == SYNC_TYPE_RESTORE)
                        {
                            step = "sync_restore_suspending";
                        }
                        else if (mSyncType == SYNC_TYPE_BACKUP)
                        {
                            step = "sync_backup_suspending";
                        }
                        else
                        {
                            step = "sync_sync_suspending";
                        }
                        break;
                    case 7:
                        step = "sync_suspended";
                        break;
                    case 14:
                        step = "sync_finalizing";
                        break;
                }
            }
            else if (a_Intent.getAction() == SyncCoreServices.ACTION_SYNC_STARTED)
            {
                // Resets the three background-agent and suspend flags to 0. useBadge stays true,
                // so a message holding only an empty SyncStep is still sent.
                FlagStateManager.updateStartSyncBackgroundAgent(0);
                FlagStateManager.updateSyncBackgroundAgentSource(0);
                FlagStateManager.updateSyncSuspendState(0);
            }
            else if (a_Intent.getAction() == SyncCoreServices.ACTION_SYNC_TERMINATED)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.v("PHONEBACKUP_SRV", "SyncObserver - Sync terminated");
                }
                // A missing "syncok" extra counts as success. RelaunchAtEnd comes from the extra
                // named "value" and defaults to false.
                observerMessage.data.Add(MESSAGE_SYNC_STATUS, a_Intent.getBooleanExtra("syncok", true));
                observerMessage.data.Add(MESSAGE_SYNC_ERROR, a_Intent.getIntExtra("syncretcode", 0));
                observerMessage.data.Add(MESSAGE_RELAUNCH_AT_END, a_Intent.getBooleanExtra("value", false));
                step = "sync_terminated";
            }
            else if (a_Intent.getAction() == SyncCoreServices.ACTION_SYNC_CANNOT_START)
            {
                if (BAppConfig.DEBUG)
                {
                    Log.v("PHONEBACKUP_SRV", "SyncObserver - Sync can not start");
                }
                // The step stays empty for this action.
                int syncRetCode = a_Intent.getIntExtra("syncretcode", 0);
                observerMessage.data.Add(MESSAGE_SYNC_ERROR, syncRetCode);
                // With return code 8219, SyncStatus is left out; any other code adds SyncStatus
                // false.
                if (syncRetCode != 8219)
                {
                    observerMessage.data.Add(MESSAGE_SYNC_STATUS, false);
                }
            }
            else
            {
                useBadge = false;
            }

            if (useBadge)
            {
                // SyncStep is added last, so every dispatched message has it, even if it is empty.
                observerMessage.data.Add(MESSAGE_SYNC_STEP, step);
                sendMessage(observerMessage);
            }
        }

        /// <summary>
        /// Registers a sync listener.
        /// </summary>
        /// <param name="a_Dispatcher">The listener's dispatcher. It will be notified of new messages.</param>
        public virtual void registerSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate)
        {
            // Defaults to replaying every stored message and to the unknown sync type.
            registerSyncListener(a_Dispatcher, a_SyncObserverDelegate, true, SYNC_TYPE_UNKNOWN);
        }

        /// <summary>
        /// Registers a sync listener.
        /// </summary>
        /// <param name="a_Dispatcher">The listener's dispatcher. It will be notified of new messages.</param>
        /// <param name="getOldData">True to get the oldest messages; false otherwise.</param>
        public virtual void registerSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate, bool getOldData, int a_SyncType)
        {
            // a_GetLastData is false here, so if getOldData is false too, the stored messages are
            // simply cleared.
            registerSyncListener(a_Dispatcher, a_SyncObserverDelegate, getOldData, false, a_SyncType);
        }

        public virtual void registerSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate, bool getOldData, bool a_GetLastData)
        {
            registerSyncListener(a_Dispatcher, a_SyncObserverDelegate, getOldData, a_GetLastData, SYNC_TYPE_UNKNOWN);
        }

        /// <summary>
        /// The null check below means a listener without a delegate is never stored.
        /// </summary>
        public virtual void registerSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate, bool getOldData, bool a_GetLastData, int a_SyncType)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncObserver - registerSyncListener");
            }
            if (a_SyncObserverDelegate != null)
            {
                SyncObserverListener listener = new SyncObserverListener(a_Dispatcher, a_SyncObserverDelegate);
                // Duplicates are not checked: registering the same pair twice delivers each
                // message twice, and each unregister call removes only one copy.
                mObserverDelegates.Add(listener);

                // Send previous collected messages that occured before the new
                // listener
                if (getOldData)
                {
                    // Replays stored messages through sendMessage, so every registered listener
                    // receives them, not only the new one.
                    foreach (ObserverMessage message in mLastMessages)
                    {
                        sendMessage(message);
                    }
                }
                else if (a_GetLastData)
                {
                    // getOldData takes precedence, so this branch runs only when getOldData is
                    // false. Only the newest stored message is sent, and the list is then emptied.
                    if (mLastMessages.Count > 0)
                    {
                        ObserverMessage message = mLastMessages[(mLastMessages.Count - 1)];
                        if (message != null)
                        {
                            sendMessage(message);
                        }
                    }
                    // It has to be done after in order to have the latest message if needed
                    mLastMessages.Clear(); 
                }
                else
                {
                    // remove all message possibly getted form the background process
                   mLastMessages.Clear(); 
                }
                // Set even by the overloads that pass UNKNOWN, so registering with a default
                // overload wipes out a type set earlier.
                mSyncType = a_SyncType;
            }
            else
            {
                // A null delegate leaves the listener list and mSyncType unchanged.
                Log.e("PHONEBACKUP", "SyncObserver - registerSyncListener handler == null");
            }
        }

        /// <summary>
        /// Unregisters a sync listener.
        /// </summary>
        /// <param name="a_Dispatcher">The listener's dispatcher to remove.</param>
        public virtual void unregisterSyncListener(Dispatcher a_Dispatcher, SyncObserverDelegate a_SyncObserverDelegate)
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncObserver - unregisterSyncListener");
            }
            // Reset before the search, so it happens even when no listener matches.
            mSyncType = SYNC_TYPE_UNKNOWN;
            foreach (SyncObserverListener listener in mObserverDelegates)
            {
                // Delegate == compares the target and the method, so an equal delegate instance
                // that is not the same object still matches.
                if (listener.Dispatcher == a_Dispatcher && listener.SyncObserverDelegate == a_SyncObserverDelegate)
                {
                    // Only the first match is removed. The break ends the foreach straight away,
                    // before it can continue over the changed list.
                    mObserverDelegates.Remove(listener);
                    break;
                }
            }
        }

        /// <summary>
        /// Unregisters this sync observer to the application context.
        /// This method <i>must</i> be call when the sync observer is not use in order
        /// to detach it from the application context.
        /// </summary>
        public virtual void unregisterSyncObserver()
        {
            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP", "SyncObserver - unregisterSyncObserver");
            }
            // When mContext is null, nothing is detached.
            if (mContext != null)
            {
                mContext.unregisterIntentReceiver(this);
            }
        }

        /// <summary>
        /// Sends a sync message to the registered listeners.
        /// </summary>
        /// <param name="a_ObserverMessage">The message to send to the listeners.</param>
        private void sendMessage(ObserverMessage a_ObserverMessage)
        {
            // The message is in the list only while it is being dispatched, and the last entry is
            // removed again after the loop.
            mLastMessages.Add(a_ObserverMessage);
            foreach (SyncObserverListener listener in mObserverDelegates)
            {
                // BeginInvoke queues the delegate on each listener's dispatcher and returns
                // without waiting, so all listeners share the same message instance.
                listener.Dispatcher.BeginInvoke(listener.SyncObserverDelegate, new Object[] { a_ObserverMessage });
            }
            mLastMessages.RemoveAt((mLastMessages.Count - 1));
        }
        #endregion
    }
}
