/*
 * Gates each unit of background upload work on elapsed time, app memory headroom, sign-in state, a
 * minimum client version and the absence of other active agents. Memory checks read the device's
 * current usage and limit, force a blocking generation-0 collection when short, and read again
 * before refusing. Execute stamps ExecutionStart, and the parameterless CanContinueProcessing
 * measures elapsed time from it against the subclass's ExecutionDurationLimit. Per-item memory
 * grants are remembered in ProcessingActions, so a kind of work that was granted once passes later
 * checks without another memory test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Portable;
using Ixnotia.Locker.WP8.Common;
using Microsoft.Phone.Info;

namespace Ixnotia.Locker.WP8.UploadAgent
{
    public abstract class ScheduledTransferAgent : TransferAgent
    {
        /// <summary>
        /// 1024*1024*5/4 = 1,310,720 bytes (1.25 MB) of free app memory are needed before a camera
        /// roll inventory may start.
        /// </summary>
        protected const long RealizeCameraRollFilesRequiredAvailableMemoryBytes = 1024L * 1024L * 5L / 4L;
        // estimates vary 500-600kb to process camera roll files
        protected const long ProcessCameraRollFilesRequiredAvailableMemoryBytes = (1024L * 1024L)/2L + (1024L * 1024L)/4L;

        // depending on testing probably should lower this value to something like 93%
        public const double MemoryUsagePercentageLimit = 95.0/100.0;
        /// <summary>
        /// 1,048,576 bytes. Halved to 524,288, it also sets the download flush trigger and the
        /// upload chunk size below.
        /// </summary>
        protected const long InitializeTransferFileRequiredAvailableMemoryBytes = 1024L * 1024L;
        /// <summary>
        /// 524,288 bytes of headroom are needed for a transfer once an initialize grant is already
        /// held; without one, both amounts are needed together (1,572,864 bytes).
        /// </summary>
        protected const long TransferFileRequiredAvailableMemoryBytes = 512L * 1024L;
        private const double Megabytes = 1024.0 * 1024.0;

        /// <summary>
        /// Backing delegate for BackgroundAgentAborted; the accessors replace it with
        /// compare-and-swap loops rather than a lock.
        /// </summary>
        private EventHandler _abortBackgroundAgent;
        public event EventHandler BackgroundAgentAborted
        {
            // Reads the current delegate, builds the combined one and swaps it in only if the
            // field is still unchanged. If another thread changed it first, the loop retries with
            // the value that won, so no concurrent subscription is lost.
            add
            {
                EventHandler originalValue;
                EventHandler available = _abortBackgroundAgent;
                do
                {
                    originalValue = available;
                    EventHandler computedValue = (EventHandler)Delegate.Combine(originalValue, value);
                    available = Interlocked.CompareExchange(ref _abortBackgroundAgent, computedValue, originalValue);
                }
                while (available != originalValue);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // subscribed leaves the list as it was.
            remove
            {
                EventHandler originalValue;
                EventHandler available = _abortBackgroundAgent;
                do
                {
                    originalValue = available;
                    EventHandler computedValue = (EventHandler)Delegate.Remove(originalValue, value);
                    available = Interlocked.CompareExchange(ref _abortBackgroundAgent, computedValue, originalValue);
                }
                while (available != originalValue);
            }
        }

        protected void AbortBackgroundAgent()
        {
            // allow inheritors to log this however they like. (may or may not get a chance to log right now)
            EventHandler handler = _abortBackgroundAgent;
            // handler is a snapshot of the field, so an unsubscribe between the null check and the
            // call cannot null it out.
            if (handler != null) { handler(this, new EventArgs()); }
        }

        /// <summary>
        /// Wall-clock budget per Execute; the parameterless CanContinueProcessing stops work once
        /// DateTime.Now minus ExecutionStart exceeds it.
        /// </summary>
        protected abstract TimeSpan ExecutionDurationLimit { get; }
        protected override Int32 OptimalDownloadTempToStorageFlushTriggerSize { get { return (int)InitializeTransferFileRequiredAvailableMemoryBytes / 2; } }
        protected override Int32 OptimalDownloadTempToStorageBufferSize { get { return 1024 * 32; } }
        protected sealed override Int32 OptimalDeviceMediaItemsToProcess { get { return 20; } }

        public override UInt32 UploadTotalChunkBytes { get { return (uint)(InitializeTransferFileRequiredAvailableMemoryBytes / 2); } }
        public override UInt32 DownloadTotalChunkBytes { get { return 1024 * 32; } }
        public override UInt32 ChunkBufferSize { get { return 1024 * 32; } }
        /// <summary>
        /// Defaults to false, and only code in this assembly can set it. While it is false,
        /// RequiresForcedUpgrade returns true, and CanContinueProcessing aborts the agent.
        /// </summary>
        public Boolean WinPhoneClientMeetsMinimumVersion { get; internal set; }

        /// <summary>
        /// The base checks run first; only if they pass is the 1.25 MB headroom tested, which may
        /// force a collection.
        /// </summary>
        protected sealed override bool CanStartCameraRollInventory()
        {
            // parent checks things like Camera Roll and Hashing are enabled, memory isn't at a dangerous level, etc
            bool canRealizeCameraRollFiles = base.CanStartCameraRollInventory();
            if (!canRealizeCameraRollFiles)
            {
                return false;
            }
            if (!HaveApplicationMemoryAvailable(RealizeCameraRollFilesRequiredAvailableMemoryBytes))
            {
                Log("CanStartCameraRollInventory: FALSE (LowAvailableMemory to RealizeCameraRollFiles)");
                return false;
            }
            return true;
        }

        protected override bool CanProcessCameraRollFiles()
        {
            // check things like Camera Roll and Hashing are enabled, memory isn't at a dangerous level, etc
            bool canProcessCameraRollFiles = base.CanProcessCameraRollFiles();
            if (!canProcessCameraRollFiles)
            {
                return false;
            }
            // Needs 524,288 + 262,144 = 786,432 bytes (768 KB) free once the base checks pass.
            if (!HaveApplicationMemoryAvailable(ProcessCameraRollFilesRequiredAvailableMemoryBytes))
            {
                Log("CanProcessCameraRollFiles: FALSE (LowAvailableMemory)");
                return false;
            }
            return true;
        }

        protected override bool ShouldGarbageCollect { get { return true; } }
        protected DateTime ExecutionStart { get; set; }

        public override async Task Execute(string reason)
        {
            // any properties that (may) get updated by concurrent lookups (Count(), etc) will start locking
            //  the UI thread too badly if we don't explicitly control when we start querying it.
            //  Right now, this means we're going to query everything we need *up-front* upon agent execute, when we're not likely
            //  to have concurrent threads fighting over the collections (as queue item counts are updating).
            ExecutionStart = DateTime.Now;
            Log("ExecutionStart at " + ExecutionStart);

            // ExecutionStart is already set here, so duration checks made during base processing
            // measure from this run. ConfigureAwait(false) lets the rest resume on any thread.
            await base.Execute(reason).ConfigureAwait(continueOnCapturedContext: false);
        }

        protected sealed override bool CanContinueProcessing(TransfersDataContext context, TransferItem transferItem = null)
        {
            // The upload agent hould not initiate additional uploads if other agents are actively transfering data.
            var activeAgents = GetActiveAgents(context).ToList();
            // Agent records carry the numeric AgentTypes value as Id, so any record with a
            // different id means another agent type is active, and processing halts after logging
            // their names.
            var otherAgentsActive = activeAgents.Any(x => x.Id != (int)AgentType);
            if (otherAgentsActive)
            {
                Log(string.Format("CanContinueProcessing TransfersDataContext | TransferItem FALSE: Other Active Agents {0}", string.Join(",", activeAgents.Select(x => x.Name))));
                return false;
            }
            
            return base.CanContinueProcessing(context, transferItem);
        }

        protected sealed override bool CanContinueProcessing()
        {
            // Checked first; for example, with a 23-second limit an agent 24 seconds into its run
            // stops at this check.
            if (DateTime.Now.Subtract(ExecutionStart) > ExecutionDurationLimit)
            {
                Log(string.Format("CanContinueProcessing False : ExecutionDurationLimit of {0} reached at {1}", ExecutionDurationLimit, DateTime.Now));
                return false;
            }

            // Refuses when used memory divided by the app limit stays at or above 95% even after a
            // collection.
            if (!HaveApplicationMemoryPercentageAvailable(MemoryUsagePercentageLimit))
            {
                Log("CanContinueProcess: FALSE : LowAvailableMemory");
                return false;
            }

            if (!ServiceLocator.Get<ILockerSettings>().SignedIn)
            {
                Log("CanContinueProcessing FALSE (Not Signed In)");
                return false;
            }

            if (String.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().UserName))
            {
                Log("CanContinueProcessing FALSE (No UserName)");
                return false;
            }

            // Only this failure also raises BackgroundAgentAborted; the other checks just return
            // false.
            if (RequiresForcedUpgrade())
            {
                Log("CanContinueProcess: FALSE : A forced upgrade is required.");
                AbortBackgroundAgent();
                Log("Aborting background agent.");
                return false;
            }

            // All local checks passed, so the base class's own conditions decide.
            return base.CanContinueProcessing();
        }

        protected override bool CanContinueProcessing(TransferItem transferItem, TransferAgentProcessingActions? action = null)
        {
            bool canProcessMoreOverall = base.CanContinueProcessing(transferItem, action);
            // Without an action there is nothing to reserve, so the base result stands; a base
            // refusal is returned unchanged.
            if (!canProcessMoreOverall || !action.HasValue)
            {
                return canProcessMoreOverall;
            }
            // unfortunately 512k for TransferFile sharing this session with any InitializeTransferFile (or compute hashes); or 1024k for InitializeTransferFile ALONE => NOT both
            switch (action.Value)
            {
                case TransferAgentProcessingActions.InitializeTransferFile:
                    // An initialize grant already held is reused without rechecking memory.
                    if (ProcessingActions.Contains(TransferAgentProcessingActions.InitializeTransferFile)) { return true; }
                    if (!HaveApplicationMemoryAvailable(InitializeTransferFileRequiredAvailableMemoryBytes))
                    {
                        Log("CanContinueProcessing TransferItem FALSE LowAvailableMemory for InitializeTransferFile");
                        return false;
                    }
                    else
                    {
                        // Recording the grant means a later TransferFile request needs only the
                        // 512 KB remainder.
                        ProcessingActions.Add(TransferAgentProcessingActions.InitializeTransferFile);
                    }
                    return true;
                case TransferAgentProcessingActions.TransferFile:
                    if (ProcessingActions.Contains(TransferAgentProcessingActions.TransferFile)) { return true; }
                    
                    // if we already processed client/server then we have the above amount left for transfer
                    if (ProcessingActions.Contains(TransferAgentProcessingActions.InitializeTransferFile))
                    {
                        if (!HaveApplicationMemoryAvailable(TransferFileRequiredAvailableMemoryBytes))
                        {
                            Log("CanContinueProcessing TransferItem FALSE LowAvailableMemory for TransferFile");
                            return false;
                        }
                        else
                        {
                            ProcessingActions.Add(TransferAgentProcessingActions.TransferFile);
                        }
                        return true;
                    }
                 
                    // otherwise we'll need both => see if both are available together
                    if (!HaveApplicationMemoryAvailable(InitializeTransferFileRequiredAvailableMemoryBytes + TransferFileRequiredAvailableMemoryBytes))
                    {
                        Log("CanContinueProcessing TransferItem FALSE LowAvailableMemory for TransferAgentProcessingActions.TransferFile");
                        return false;
                    }
                    else
                    {
                        // This path needed 1,572,864 bytes free, so both grants are recorded
                        // together, and a later InitializeTransferFile request then passes at
                        // once.
                        ProcessingActions.Add(TransferAgentProcessingActions.InitializeTransferFile);
                        ProcessingActions.Add(TransferAgentProcessingActions.TransferFile);
                    }
                    return true;
                // Other actions carry no memory reservation here.
                default:
                    return true;
            }
        }

        private Boolean HaveApplicationMemoryPercentageAvailable(Double memoryUsagePercentageLimit = 95.0 / 100.0)
        {
            // Ratio of current usage to the app's limit, both in MB, so the units cancel. For
            // example, 171 MB / 180 MB = 0.95 meets a 0.95 limit and triggers the collection
            // below.
            var appCurrentMemoryUsageMB = DeviceStatus.ApplicationCurrentMemoryUsage / Megabytes;
            var appMemoryAvailableMB = DeviceStatus.ApplicationMemoryUsageLimit / Megabytes;

            if (appCurrentMemoryUsageMB / appMemoryAvailableMB >= memoryUsagePercentageLimit)
            {
                // Forced, blocking generation-0 collection followed by fresh readings; refusal
                // happens only if the ratio is still at or above the limit.
                GC.Collect(0, GCCollectionMode.Forced,true);

                appCurrentMemoryUsageMB = DeviceStatus.ApplicationCurrentMemoryUsage / Megabytes;
                appMemoryAvailableMB = DeviceStatus.ApplicationMemoryUsageLimit / Megabytes;

                if (appCurrentMemoryUsageMB / appMemoryAvailableMB >= memoryUsagePercentageLimit)
                {
                    return false;
                }
            }

            return true;
        }

        private Boolean HaveApplicationMemoryAvailable(Int64 bytesRequired)
        {
            var appCurrentMemoryUsageBytes = DeviceStatus.ApplicationCurrentMemoryUsage;
            var appMemoryAvailableBytes = DeviceStatus.ApplicationMemoryUsageLimit;

            // Headroom is the limit minus current usage. For example, a 180 MB limit with 179 MB
            // used leaves 1 MB, which is short of the 1.25 MB camera roll requirement, so a
            // collection is forced and the test repeated.
            if ((appMemoryAvailableBytes - appCurrentMemoryUsageBytes) < bytesRequired)
            {
                GC.Collect(0, GCCollectionMode.Forced, true);
                appCurrentMemoryUsageBytes = DeviceStatus.ApplicationCurrentMemoryUsage;
                appMemoryAvailableBytes = DeviceStatus.ApplicationMemoryUsageLimit;

                if ((appMemoryAvailableBytes - appCurrentMemoryUsageBytes) < bytesRequired)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ignores its arguments; every completed batch sets the same flag to true, so it records
        /// that an upload finished, not how many.
        /// </summary>
        protected sealed override void NotifyUploadBatchComplete(List<UploadItem> batchItems, ShareBatch shareBatch = null, bool? sharingSuccess = null)
        {
            // note: normally we'd let *nothing* hang onto our ILockerSettings implementation; but this special one (Wp8LocklerSettings) offers a much faster way to keep track of these counts
            //      than wasting clock cycles hitting the TransfersDataContext within the background agents - the counts are persisted and will be picked up by the UploadQueueService thereafter
            ServiceLocator.Get<IWp8LockerSettings>().HasCompletedAnotherBackgroundUpload = true;
        }

        /// <summary>
        /// True exactly when WinPhoneClientMeetsMinimumVersion is false.
        /// </summary>
        protected Boolean RequiresForcedUpgrade()
        {
            bool requiresForcedUpgrade = false;
            if (!WinPhoneClientMeetsMinimumVersion) { requiresForcedUpgrade = true; }
            return requiresForcedUpgrade;
        }

        /// <summary>
        /// Memory grants already obtained by this agent instance. Entries are only added in this
        /// class, so a grant holds for later checks on the same instance.
        /// </summary>
        protected readonly HashSet<TransferAgentProcessingActions> ProcessingActions = new HashSet<TransferAgentProcessingActions>();

    }
}
