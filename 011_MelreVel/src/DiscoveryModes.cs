/*
 * Checks whether the phone's contact store changed since the revision last saved in
 * FlagStateManager, checks whether the app was launched within the discovery window, and seeds the
 * shared preference database with its first row. isContactDatabaseIsModified opens the contact
 * store by blocking on a wait handle that the completion callback sets, then reads the store's
 * revision number and compares it with the saved one. createDatabase writes the defaults that
 * MelreVel.CheckApplicationLaunchStatus reads later, including the 1950-01-01 placeholder sync
 * date.
 */
using com.quavizo.MelvoBex;
using com.quavizo.MelvoBex.model;
using com.quavizo.MelvoBex.ViewModel;
using Logging;
using PhoneBackupPrefDatabase;
using System;
using System.Data.Linq;
using System.Threading;
using Windows.Foundation;
using Windows.Phone.PersonalInformation;

namespace MelreVel
{
    class DiscoveryModes
    {
        #region Class Const
        private const string TAG = "DiscoveryModes - ";
        #endregion
        #region Class Members

        /// <summary>
        /// Shared by OpenStore and OpenStoreCallback; OpenStore replaces it with a fresh
        /// unsignalled event before each open, so a signal left over from an earlier open cannot
        /// release the wait.
        /// </summary>
        public static ManualResetEvent createStoreDone = new ManualResetEvent(false);

        public const int DISCOVERYMODE_DAYS = 30;
        public const string INITIATED_DISCOVERYMODE_NOLAUNCH = "FromDmNoLaunch";
        public const string INITIATED_DISCOVERYMODE_NOSYNC = "FromDmNoSync";

        /// <summary>
        /// Source codes that MelreVel.DisplayToast switches on; they must differ from the retry
        /// source 6, from 1 and 2, and from 4096–4099, because all of them are case labels in the
        /// same switch.
        /// </summary>
        public const int BACKGROUND_AGENT_SOURCE_NOLAUNCH = 7;
        public const int BACKGROUND_AGENT_SOURCE_NOSYNC = 8;

        public ContactStore contactStore;

        /// <summary>
        /// Returns true whenever the two revisions differ in either direction, e.g. current 12
        /// against saved 9. It does not save the new revision, so it keeps returning true until
        /// FlagStateManager is updated elsewhere.
        /// </summary>
        public bool isContactDatabaseIsModified()
        {
            OpenStore();
            ulong currentStoreRevisionNumber = GetRevisionNumberChange();
            //Store the current revisionNumber
            ulong lastSyncedStoreRevisionNumber = FlagStateManager.getContactStoreRevisionNumber();
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "isContactDatabaseIsModified : currentRevision=" + currentStoreRevisionNumber + " lastSyncedRevision=" + lastSyncedStoreRevisionNumber);
            if (currentStoreRevisionNumber == lastSyncedStoreRevisionNumber)
            {
                return false;
            }
            return true;
        }

        private bool OpenStore()
        {
            try
            {
                ///Open the ContactStore
                createStoreDone = new ManualResetEvent(false);
                IAsyncOperation<ContactStore> contactStoreAsyncOp = ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadWrite, ContactStoreApplicationAccessMode.ReadOnly);
                contactStoreAsyncOp.Completed += new AsyncOperationCompletedHandler<ContactStore>(OpenStoreCallback);
                // Blocks the calling thread until OpenStoreCallback sets the event. GetResults
                // afterwards rethrows a failed open, and only InvalidOperationException is caught
                // here; any other exception reaches the caller.
                createStoreDone.WaitOne();
                contactStoreAsyncOp.GetResults();
                createStoreDone.Reset();
            }
            catch (InvalidOperationException e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "OpenStore InvalidOperationException " + e.Message);
            }
            return contactStore != null;
        }

        private void OpenStoreCallback(IAsyncOperation<ContactStore> asyncInfo, AsyncStatus asyncStatus)
        {
            contactStore = asyncInfo.GetResults();
            createStoreDone.Set();
        }

        /// <summary>
        /// Returns 0 when no store is open. That counts as a change unless the saved revision is
        /// also 0.
        /// </summary>
        private ulong GetRevisionNumberChange()
        {
            if (contactStore != null)
            {
                return contactStore.RevisionNumber;
            }
            return 0;
        }

        public bool isApplicationLaunchedWRTLastLaunch()
        {
            DateTime tLastAppLaunchDate = IxtaDorerancesManager.getApplicationLastLaunchDate();
            // .Days truncates to whole days, so 29 days and 23 hours gives 29 and still counts as
            // launched. A launch date in the future gives a negative count and also returns true.
            if (DateTime.Now.Subtract(tLastAppLaunchDate).Days >= DISCOVERYMODE_DAYS)
            {
                return false;
            }
            return true;

        }

        //1. Create Database file
        //2. Insert the row into the table
        public void createDatabase(SharedDataViewModelIxtaDor aSharedDataViewModel)
        {
            aSharedDataViewModel.SDContext.CreateDatabase();

            //Insert the row in the table
            IxtaDorerances tempRow = new IxtaDorerances();
            tempRow.IsApplicationLaunched = false;
            tempRow.ApplicationLastLaunchDate = DateTime.Now;
            // Placeholder date that CheckApplicationLaunchStatus swaps for the time of the first
            // real check.
            tempRow.LastSyncDate = new DateTime(1950, 1, 1);
            tempRow.NoSyncRepeatDays = 4;
            tempRow.NoSyncRepeatHoursOffset = 1;
            tempRow.LaunchSyncOnStart = false;
            IxtaDorerancesManager.add(tempRow);

        }
        #endregion

    }
}
