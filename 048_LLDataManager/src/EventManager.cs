/*
 * Decides, from values kept in local storage, which map-start situation applies and reports it to
 * subscribers through events. A single shared EventManager, built lazily under a lock, holds two
 * private handler lists whose add and remove accessors take that same lock. CheckingLocatedTime
 * reads the first-launch flag and the last located time with its asset id, may restore saved
 * located jobs into AssetsLocatingManager, fills a LocatingTimeEvent and raises
 * OnLocatingTimeEvent. CheckRenameTime handles the rename notification timing in the same way.
 * Handlers must be attached before a check runs, because each check raises its event once and
 * keeps no queue.
 */
using System;
using System.Collections.Generic;
using static CyvoTro.Constants;
using DALVERO;

namespace LLDataManager
{
    /// <summary>
    /// Event data for the located-time check: the situation found, the asset it concerns (-1 when
    /// none) and an age whose unit depends on the situation, in days, minutes or hours.
    /// </summary>
    public class LocatingTimeEvent : EventArgs
    {
        public FamilyMapEventType familyMapEventType;
        public long assetId = -1;
        public int locateTime;
    }

    /// <summary>
    /// Event data for the rename check; assetId keeps its default of -1 because CheckRenameTime
    /// never sets it.
    /// </summary>
    public class RenamePopupTimeEvent : EventArgs
    {
        public FamilyMapEventType familyMapEventType;
        public long assetId = -1;
    }

    public class EventManager : ILocatingTimeEvent, IRenamePopupTimeEvent
    {
        /// <summary>
        /// Volatile so that a thread reading it outside the lock in Instance sees a fully built
        /// object.
        /// </summary>
        private static volatile EventManager instance;
        /// <summary>
        /// Holds the last result of CheckingLocatedTime and is replaced on every call, so later
        /// code can read it from Instance as well as from the event argument.
        /// </summary>
        public LocatingTimeEvent locateEvent;

        /// <summary>
        /// One lock guards both the creation of the singleton and changes to either handler list.
        /// </summary>
        private static object syncRoot = new Object();

        #region ILocatingTimeEvent Members
        private event EventHandler locateReturnEvent;

        public event EventHandler OnLocatingTimeEvent
        {
            add
            {
                lock (syncRoot) { locateReturnEvent += value; }
            }
            remove
            {
                lock (syncRoot) { locateReturnEvent -= value; }
            }
        }
        #endregion

        #region IRenamePopupTimeEvent Members

        private event EventHandler renamePopupEvent;

        /// <summary>
        /// This is an explicit interface implementation, so subscribers can attach only through an
        /// IRenamePopupTimeEvent reference, not through an EventManager reference.
        /// </summary>
        event EventHandler IRenamePopupTimeEvent.OnRenamePopupTimeEvent
        {
            add
            {
                lock (syncRoot) { renamePopupEvent += value; }
            }

            remove
            {
                lock (syncRoot) { renamePopupEvent -= value; }
            }
        }
        #endregion

        /// <summary>
        /// The outer null test skips the lock once the instance is built; the inner test stops two
        /// threads that both saw null from creating two instances.
        /// </summary>
        public static EventManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new EventManager();
                    }
                }

                return instance;
            }
        }

        private EventManager() { }

        public static EventManager EventMan()
        {
            return Instance;
        }

        /// <summary>
        /// The checks run in order of precedence: first launch wins; otherwise a stored last
        /// located time is aged against DateTime.Now; with no stored time the case is treated as a
        /// first launch too. For example, 2.5 days gives OUT_OF_DATE with locateTime 2, and 30
        /// minutes gives LESS_THAN_1_HR with locateTime 30.
        /// </summary>
        public void CheckingLocatedTime()
        {
            locateEvent = new LocatingTimeEvent();
            locateEvent.familyMapEventType = FamilyMapEventType.NONE;

            if (LocalStorageManager.GetLocalStorage().IsFirstLaunch())
            {
                locateEvent.familyMapEventType = FamilyMapEventType.FIRST_LAUNCH;
                locateEvent.assetId = -1;
                locateEvent.locateTime = -1;
            }
            else if (LocalStorageManager.GetLocalStorage().IsLastLocatedTimeExist())
            {
                long assetId = 0;
                DateTime lastLocatedTime = LocalStorageManager.GetLocalStorage().GetLastLocatedTime(out assetId);
                TimeSpan span = DateTime.Now - lastLocatedTime;

                // An asset id of 0 or less leaves the type NONE, assetId -1 and locateTime 0, and
                // the event is still raised below.
                if (assetId > 0)
                {
                    #region Calculate
                    // Only the under-an-hour branch copies the asset id into the event; the other
                    // two branches leave it at -1.
                    if (span.TotalDays > 1)
                    {
                        locateEvent.familyMapEventType = FamilyMapEventType.OUT_OF_DATE;
                        locateEvent.locateTime = (int)span.TotalDays;
                    }
                    else if (span.TotalMinutes <= 59)
                    {
                        // Within the last hour, the saved located jobs replace
                        // AssetsLocatingManager's list; a null or empty result leaves the existing
                        // list untouched.
                        List<TLocatedJob> deserializedList = LocalStorageManager.GetLocalStorage().deSerializeLocatedResult();
                        if (deserializedList != null && deserializedList.Count > 0)
                        {
                            AssetsLocatingManager.Instance.LocatingList = deserializedList;
                        }

                        locateEvent.familyMapEventType = FamilyMapEventType.LESS_THAN_1_HR;
                        locateEvent.assetId = assetId;
                        locateEvent.locateTime = (int)span.TotalMinutes;
                    }
                    else
                    {
                        // Covers spans over 59 minutes up to one day, and the cast truncates: 59.5
                        // minutes gives locateTime 0, and 23.9 hours gives 23.
                        locateEvent.familyMapEventType = FamilyMapEventType.LASTTIME_WITHIN_ONE_DAY;
                        locateEvent.locateTime = (int)span.TotalHours;
                    }
                    #endregion
                }
            }
            else
            {
                locateEvent.familyMapEventType = FamilyMapEventType.FIRST_LAUNCH;
                locateEvent.assetId = -1;
                locateEvent.locateTime = -1;
            }

            // The handlers run synchronously on the calling thread; with no subscriber nothing is
            // reported, but locateEvent has still been updated.
            if (locateReturnEvent != null)
            {
                locateReturnEvent(this, locateEvent);
            }
        }

        /// <summary>
        /// Only restores saved located jobs. It raises the event only on a first launch and returns
        /// without reporting in every other case.
        /// </summary>
        private void CheckForDaysEvent()
        {
            LocatingTimeEvent locateEvent = new LocatingTimeEvent();

            locateEvent.familyMapEventType = FamilyMapEventType.NONE;

            if (LocalStorageManager.GetLocalStorage().IsFirstLaunch())
            {
                locateEvent.familyMapEventType = FamilyMapEventType.FIRST_LAUNCH;
                locateReturnEvent(this, locateEvent);

                return;
            }

            long assetId = 0;
            DateTime lastLocatedTime = LocalStorageManager.GetLocalStorage().GetLastLocatedTime(out assetId);
            TimeSpan span = DateTime.Now - lastLocatedTime;

            if (span.TotalDays > 1) {
                return;
            }

            if (span.TotalHours <= 59)
            {
                List<TLocatedJob> deserializedList = LocalStorageManager.GetLocalStorage().deSerializeLocatedResult();
                AssetsLocatingManager.Instance.LocatingList = deserializedList;

                return;
            }
        }

        /// <summary>
        /// Reports RENAME_NOTIFICATION when more than five minutes have passed since the stored
        /// rename notify time, otherwise NONE. For example, 6 minutes gives RENAME_NOTIFICATION and
        /// exactly 5 minutes gives NONE. On a first launch it returns before raising anything.
        /// </summary>
        public void CheckRenameTime() 
        {
            RenamePopupTimeEvent renameEvent = new RenamePopupTimeEvent();
            renameEvent.familyMapEventType = FamilyMapEventType.NONE;

            if (LocalStorageManager.GetLocalStorage().IsFirstLaunch())
            {
                renameEvent.familyMapEventType = FamilyMapEventType.FIRST_LAUNCH;
                return;
            }

            TimeSpan span = DateTime.Now - LocalStorageManager.GetLocalStorage().GetRenameNotifyTime();
            if (span.TotalMinutes > 5) {
                renameEvent.familyMapEventType = FamilyMapEventType.RENAME_NOTIFICATION;
            }
            if (renamePopupEvent != null)
            {
                renamePopupEvent(this, renameEvent);
            }
        }

        /// <summary>
        /// Drops the singleton, so the next Instance access builds a new object with empty handler
        /// lists; handlers attached to the old object are not carried over.
        /// </summary>
        public void ClearInstance()
        {
            instance = null;
        }
    }
}
