/*
 * Coordinates background transfer agents through a shared TransfersDataContext database: each
 * agent records a LastActivity timestamp on its Agent row, and that timestamp decides whether it
 * counts as active, and whether its claimed upload and download items are given back. Activate and
 * Deactivate bracket a run by setting or clearing that timestamp. RegisterActivity refreshes it
 * while work goes on. The CanContinue* checks are layered: execution flags first, then sign-in
 * settings, then network and per-item rules, then database state. Stop and
 * SessionAtsTokenRequested raise BreakExecution and cancel the token so every later check fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using System.Net;
using Windows.Storage;
using Windows.ApplicationModel;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        #region Constants

        /// <summary>
        /// 1024 * 1024 * 1 = 1,048,576 bytes, so one megabyte of headroom.
        /// </summary>
        public const long IsolatedStoragePaddingRequired = 1024 * 1024 * 1; // Make sure there is at least this much free space in IsolatedStorage in order to process

        public const uint KilobyteByteCount = 1024;

        // Per Upload/Download limit
        public const uint MegabyteByteCount = 1024 * 1024;

        private const int MaxErrorRetries = 5;

        // How recently agent activity must have occurred in order to allow a new agent instance to start
        public const double ZombieAgentThreshholdMinutes = .1;
        public const int DefaultAcquisitionTimeoutMilliseconds = 5000;

        private const string DownloadAlbumName = "Example Locker";
        private const string DownloadTempFolderName = "downloads";

        #endregion

        #region Constructor(s)
        protected TransferAgent()
        {
            // ChunkBufferSize is an abstract property read while the base constructor runs, before
            // the derived constructor body, so overrides must return a value that does not depend
            // on fields the derived constructor sets; the same holds for InitializeServiceLocator
            // below.
            ChunkReaderBuffer = new byte[ChunkBufferSize];

            InitializeServiceLocator();
        }
        #endregion

        #region Abstract Methods

        protected abstract void InitializeServiceLocator();

        #endregion

        #region Member Variables

        protected ISession Session;

        protected string AtsToken;

        protected readonly byte[] ChunkReaderBuffer;

        private double _lastUsage;

        public static bool? LogFileExists;

        #endregion

        #region Public Members (abstract)

        public abstract AgentTypes AgentType
        {
            get;
        }

        public abstract int AcquisitionTimeoutMilliseconds
        {
            get;
        }

        public abstract uint UploadTotalChunkBytes
        {
            get;
        }



        public abstract uint DownloadTotalChunkBytes
        {
            get;
        }

        public abstract uint ChunkBufferSize
        {
            get;
        }

        protected abstract int OptimalDownloadTempToStorageFlushTriggerSize
        {
            get;
        }

        protected abstract int OptimalDownloadTempToStorageBufferSize
        {
            get;
        }

        /// <summary>
        /// Called by derived agents with the items of a finished upload batch; the share arguments
        /// default to null when no sharing was attempted.
        /// </summary>
        protected abstract void NotifyUploadBatchComplete(List<UploadItem> batchItems, ShareBatch shareBatch = null, bool? sharingSuccess = null);

        protected abstract int OptimalDeviceMediaItemsToProcess
        {
            get;
        }

        #endregion

        #region Protected Members (Methods)

        /// <summary>
        /// Returns true only when the callback passes the database-side CanContinueProcessing check
        /// and marks this agent's row active; otherwise the local flag stays false.
        /// </summary>
        protected bool Activate()
        {
            bool activated = false;

            Log(string.Format("Custom User Agent set to: {0}", ServiceLocator.Get<ILockerSettings>().UserAgent));

            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  if (!CanContinueProcessing(context))
                  {
                      Log("Activate: CanContinueProcessing FALSE");
                      return;
                  }

                  RegisterActive(context, true);

                  activated = true;
              },
              string.Format("{0}TransferAgent.Activate", AgentType)
            );

            return activated;
        }

        /// <summary>
        /// The session handler is detached before LastActivity is cleared, so an ATS token request
        /// arriving after this point no longer calls Stop on this agent.
        /// </summary>
        protected void Deactivate()
        {
            Log("Deactivate");

            if (Session != null)
            {
                ListenToSession(false);
            }

            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  RegisterActive(context, false);
              },
              string.Format("{0}TransferAgent.Deactivate", AgentType)
            );
        }

        /// <summary>
        /// A null LastActivity marks the agent inactive, which lets ReleaseZombieTransfers hand its
        /// items back; a timestamp makes GetActiveAgents count it for the next 6 seconds.
        /// </summary>
        private void RegisterActive(TransfersDataContext context, bool active)
        {
            Log(string.Format("RegisterActive {0} InitialNetworkChecksCompleted {1}", active, InitialNetworkChecksCompleted));

            var agent = GetAgent(context);
            agent.LastActivity = active ? DateTime.Now : (DateTime?) null;

            context.SubmitChanges();
        }

        /// <summary>
        /// Acts as a heartbeat: it refreshes the agent row and, when an item is given, that item's
        /// row too, so neither looks stale to the zombie cleanup.
        /// </summary>
        private void RegisterActivity(TransferItem item = null, string activity = "NA")
        {
            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  GetAgent(context).LastActivity = DateTime.Now;

                  if (item != null)
                  {
                      // Attach item to this context so updating its LastActivity gets submitted to the database
                      TransferItem attachedItem = item.GetAttached(context);

                      if (attachedItem != null)
                      {
                          attachedItem.LastActivity = DateTime.Now;

                          context.SubmitChanges();
                          // The submit happens first, and only then is the caller's instance
                          // passed to CloneTo.
                          attachedItem.CloneTo(item);

                          if (attachedItem is UploadItem)
                          {
                              Log(string.Format("RegisterActivity UploadItem {0} Transferred {1} Total {2} Activity: {3}", ((UploadItem)attachedItem).GetName(), ((UploadItem)attachedItem).Transferred, ((UploadItem)attachedItem).Total, activity));
                          }

                          if(attachedItem is DownloadItem)
                          {
                              Log(string.Format("RegisterActivity DownloadItem {0} Transferred {1} Total {2} Activity: {3}", ((DownloadItem)attachedItem).Path, ((DownloadItem)attachedItem).Transferred, ((DownloadItem)attachedItem).Total, activity));
                          }
                      }
                  }
              },
              string.Format("{0}TransferAgent.RegisterActivity", AgentType)
            );
        }

        /// <summary>
        /// Single throws if no Agent row, or more than one, has the Id equal to this agent's
        /// AgentTypes value, so that row must exist before any method here runs.
        /// </summary>
        protected Agent GetAgent(TransfersDataContext context)
        {
            return context.Agents.Single(x => x.Id == (int)AgentType);
        }

        protected IEnumerable<Agent> GetActiveAgents(TransfersDataContext context)
        {
            DateTime threshhold = DateTime.Now.Subtract(TimeSpan.FromMinutes(ZombieAgentThreshholdMinutes));

            // A null LastActivity is replaced by DateTime.MinValue, so agents that never
            // registered, or that deactivated, are never counted as active.
            return context.Agents.Where(x => x.LastActivity.GetValueOrDefault(DateTime.MinValue) >= threshhold);
        }

        protected bool BreakExecution { get; private set; }
        
        /// <summary>
        /// These are checks in memory only, with no database or network access. The cancellation
        /// token source is read without a null test, so it has to exist before this is called.
        /// </summary>
        protected bool CanContinueExecution()
        {
            if (BreakExecution)
            {
                Log("CanContinueExecution FALSE (BreakExecution)");
                return false;
            }

            if (ContinueToNextExecution)
            {
                Log("CanContinueExecution FALSE (ContinueToNextExecution)");
                return false;
            }

            if (ExecutionCancellationTokenSource.IsCancellationRequested)
            {
                Log("CanContinueExecution FALSE (CancellationRequested)");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds account checks on top of the execution flags. Sign-in, user name and ATS token must
        /// all be present, and any missing one stops processing.
        /// </summary>
        protected virtual bool CanContinueProcessing()
        {
            if (!CanContinueExecution())
            {
                return false;
            }

            if (!ServiceLocator.Get<ILockerSettings>().SignedIn)
            {
                Log("CanContinueProcessing FALSE (Not Signed In)");
                return false;
            }

            if (string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().UserName))
            {
                Log("CanContinueProcessing FALSE (No UserName)");
                return false;
            }

            if (string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().AtsToken))
            {
                Log("CanContinueProcessing FALSE (No AtsToken)");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null transferItem skips every item rule and the database lookup, so only the account
        /// and network checks apply. For an item, the checks run from the cheapest in-memory flags
        /// to a database round-trip that confirms the item is still stored and is still the current
        /// item.
        /// </summary>
        protected virtual bool CanContinueProcessing(TransferItem transferItem, TransferAgentProcessingActions? action = null)
        {
            bool canContinue = CanContinueProcessing();

            if (canContinue == false)
            {
                return false;
            }

            if (!IsInternetConnected)
            {
                Log("CanContinueProcessing TransferItem FALSE (No Network)");
                return false;
            }

            if (transferItem != null)
            {
                if (transferItem.Cancelled)
                {
                    Log("CanContinueProcessing TransferItem FALSE (Cancelled)");
                    return false;
                }

                if (transferItem.IsEasyUpload && !UserSettings.EasyUploadEnabled)
                {
                    Log("CanContinueProcessing TransferItem FALSE (EasyUpload Disabled)");
                    return false;
                }

                if (transferItem.IsEasyUpload && !UserSettings.EasyUploadAllowCellular && !IsWiFiConnected)
                {
                    Log("CanContinueProcessing TransferItem FALSE (No WiFi and Cellular disallowed / Easy Upload)");
                    return false;
                }

                if (transferItem is UploadItem && UploadQuotaExceeded)
                {
                    Log("CanContinueProcessing TransferItem FALSE (UploadItem && UploadQuotaExceeded)");
                    return false;
                }

                // Check if User Upload and not allowed if User Upload and Cellular Disallowed
                if(transferItem.IsUserRequest)
                {
                    UploadItem userUploadItem = transferItem as UploadItem;

                    if (userUploadItem != null)
                    {
                        if (!userUploadItem.IsUserRequestAllowCellular && !IsWiFiConnected)
                        {
                            Log("CanContinueProcessing TransferItem FALSE (No WiFi and Cellular disallowed / User Upload)");
                            return false;
                        }
                    }
                }

                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                  (context) =>
                  {
                      TransferItem attachedItem = transferItem.GetAttached(context);
                      
                      if (attachedItem == null)
                      {
                          Log(string.Format("CanContinueProcessing TransferItem FALSE (GetAttached Failed for {0})", transferItem.GetName()));
                          canContinue = false;
                          return;
                      }
                      

                      // Delegates to the context overload with the attached copy, so the
                      // comparison with GetCurrentItem uses values read from the database rather
                      // than the caller's possibly stale object.
                      canContinue = CanContinueProcessing(context, attachedItem);
                  },
                  string.Format("{0}TransferAgent.CanContinueProcessing(TransferItem)", AgentType)
                );

            }

            return canContinue;
        }

        protected virtual bool ShouldGarbageCollect
        {
            get
            {
                return false;
            }
        }

        protected bool IsInternetConnected
        {
            get
            {
                // Both the internet flag and the network-available flag must be true; either one
                // false counts as offline.
                return NetworkServices.Instance.IsInternetConnected && NetworkServices.Instance.IsNetworkAvailable;
            }
        }

        protected bool IsWiFiConnected
        {
            get
            {
                return NetworkServices.Instance.IsWifiConnected;
            }
        }

        /// <summary>
        /// A non-empty InvalidAtsToken in the shared context blocks every agent, not just the one
        /// that saw the token rejected, until ResetAuthenticationState clears it.
        /// </summary>
        protected virtual bool CanContinueProcessing(TransfersDataContext context, TransferItem transferItem = null)
        {
            if (!string.IsNullOrEmpty(context.InvalidAtsToken))
            {
                Log("CanContinueProcessing TransfersDataContext | TransferItem FALSE (InvalidAtsToken)");
                return false;
            }

            if (transferItem != null)
            {
                var currentItem = GetCurrentItem(context);

                // Processing continues only while the given item matches the one GetCurrentItem
                // returns.
                if (!Ixnotia.Locker.WP8.Common.TransferItem.Equals(currentItem, transferItem))
                {
                    Log("CanContinueProcessing TransferItem FALSE (item is not current item)");
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// BreakExecution is set before cancelling, so CanContinueExecution fails from this point
        /// on even while the token's callbacks are still running.
        /// </summary>
        public virtual void Stop(string stopReason)
        {
            Log(string.Format("Stopping stopReason: {0}", stopReason));

            BreakExecution = true;

            // Cancel is called only once; a second Stop skips it.
            if (ExecutionCancellationTokenSource != null && !ExecutionCancellationTokenSource.IsCancellationRequested)
            {
                ExecutionCancellationTokenSource.Cancel();
            }

            if (Session != null)
            {
                ListenToSession(false);
                // Cookies are saved only when a session exists.
                Session.SaveCookies();
            }
             
            Log(string.Format("Stopped stopReason: {0}", stopReason));
        }

        /// <summary>
        /// Raised by the session when it needs a new ATS token. The token now in settings is
        /// written to the shared context as invalid, which makes the context check in
        /// CanContinueProcessing fail for all agents.
        /// </summary>
        protected void SessionAtsTokenRequested(object sender, EventArgs e)
        {
            Log("SessionAtsTokenRequested");

            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  context.InvalidAtsToken = ServiceLocator.Get<ILockerSettings>().AtsToken;
                  context.SubmitChanges();
              },
              string.Format("{0}TransferAgent.SessionAtsTokenRequested", AgentType)
            );

            // If we were using the current AtsToken we need to stop execution
            Stop("SessionAtsTokenRequested");
        }

        #endregion

        protected CancellationTokenSource ExecutionCancellationTokenSource { get; private set; }

        #region Public Methods


        #region Common (API) Tranfer Agent settings

        public UploadProgressInfo UploadProgress { get; set; }

        /// <summary>
        /// When true, CanContinueExecution reports false even though no stop or cancellation
        /// happened.
        /// </summary>
        protected bool ContinueToNextExecution { get; set; }

        #endregion
        #endregion


        #region Camera Roll Management (Locating new items for upload)

        private bool InitialNetworkChecksCompleted { get; set; }


        /// <summary>
        /// Uses the overload without an item, so no network check happens here; it also requires
        /// Easy Upload to be on and the upload quota not to be exceeded.
        /// </summary>
        protected virtual bool CanStartCameraRollInventory()
        {
            if (!CanContinueProcessing())
            {
                return false;
            }

            if (!UserSettings.EasyUploadEnabled)
            {
                Log("CanStartCameraRollInventory FALSE EasyUpload Disabled");
                return false;
            }

            if (UploadQuotaExceeded)
            {
              Log("CanStartCameraRollInventory FALSE UploadQuotaExceeded");
              return false;
            }

            return true;
        }

        /// <summary>
        /// Checks only the execution flags, not sign-in or network state.
        /// </summary>
        protected virtual bool CanProcessCameraRollFiles()
        {
            return CanContinueExecution();
        }

        #endregion

        protected TransferItem CurrentItem { get; set; }

        #region Helpers
        /// <summary>
        /// The first attempt waits twice the acquisition timeout (10,000 ms with the 5,000 ms
        /// default). If that callback gets a null context, the semaphore is force-released and one
        /// retry with the normal timeout follows.
        /// </summary>
        protected bool CanTransfersDataContextBeAcquired()
        {
            var canBeAcquired = false;

            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds * 2, (context) =>
            {
                if (context == null)
                {
                    Log($"CanTransfersDataContextBeAcquired Context NULL TryReleaseSemaphore...");
                    // Forcing the semaphore free lets the retry below acquire the context even if
                    // an earlier holder never released it.
                    TransfersDataContext.TryReleaseSemaphore();
                    return;
                }
                else
                {
                    canBeAcquired = true;
                }
            },
            $"{AgentType}TransferAgent.CanTransfersDataContextBeAcquired"
            );

            if (canBeAcquired == false)
            {
                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                {
                    if (context == null)
                    {
                        Log($"CanTransfersDataContextBeAcquired Context NULL after Retry");
                        return;
                    }
                    else
                    {
                        canBeAcquired = true;
                    }
                },
                $"{AgentType}TransferAgent.CanTransfersDataContextBeAcquired.Retry"
                );
            }

            Log($"CanTransfersDataContextBeAcquired: {canBeAcquired}");

            return canBeAcquired;
        }
        /// <summary>
        /// The invalid marker is cleared only when settings now hold a different token. For
        /// example, marker "AB" and settings "ab" match under OrdinalIgnoreCase, so the block stays
        /// in place, while a new, different token lifts it.
        /// </summary>
        private void ResetAuthenticationState()
        {
            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  if (!string.IsNullOrEmpty(context.InvalidAtsToken) && !string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().AtsToken))
                  {
                      Log("InvalidAtsToken detected, checking against ServiceLocator.Get<ILockerSettings>().AtsToken");

                      if (!ServiceLocator.Get<ILockerSettings>().AtsToken.Equals(context.InvalidAtsToken, StringComparison.OrdinalIgnoreCase))
                      {
                          Log("ServiceLocator.Get<ILockerSettings>().AtsToken has changed since InvalidAtsToken detected");

                          context.InvalidAtsToken = null;
                          context.SubmitChanges();
                      }
                  }
              }
            , string.Format("{0}TransferAgent.ResetAuthenticationState", AgentType)
            );
        }
        /// <summary>
        /// Subscribing twice would make SessionAtsTokenRequested run twice per event, so calls must
        /// alternate. Removing a handler that is not attached has no effect, so the repeated
        /// unsubscribes from Deactivate and Stop are harmless.
        /// </summary>
        protected void ListenToSession(bool listen)
        {
            Log(string.Format("ListenToSession {0}", listen));

            if (Session != null)
            {
                if (listen)
                {
                    Session.AtsTokenRequest += SessionAtsTokenRequested;
                }
                else
                {
                    Session.AtsTokenRequest -= SessionAtsTokenRequested;
                }
            }
        }
        #endregion

        #region Maintenance & Cleanup
        /// <summary>
        /// A null LastActivity is replaced by DateTime.MaxValue here, so agents already marked
        /// inactive are skipped; only rows with a timestamp older than 6 seconds are cleared.
        /// </summary>
        private void TerminateZombieAgents()
        {
            DateTime agentActivityThreshhold = DateTime.Now.Subtract(TimeSpan.FromMinutes(ZombieAgentThreshholdMinutes));

            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  // get inactive agents
                  var inactiveAgents = context.Agents.Where(x => x.LastActivity.GetValueOrDefault(DateTime.MaxValue) < agentActivityThreshhold);

                  // release zombie items
                  foreach (Agent agent in inactiveAgents)
                  {
                      // Clearing the timestamp is what makes ReleaseZombieTransfers treat this
                      // agent as having no live controller.
                      agent.LastActivity = null;
                  }
                  context.SubmitChanges();
              },
              string.Format("{0}TransferAgent.TerminateZombieAgents", AgentType)
            );
        }
        /// <summary>
        /// First deletes items that report themselves deletable and have been idle longer than
        /// DeletableLastActivityThreshold. Then it returns the items held by every agent whose
        /// LastActivity is null to the unassigned pool.
        /// </summary>
        private void ReleaseZombieTransfers()
        {
            // determine what "zombie" transfer is an "abonded" transfer
            DateTime deletableThreshold = DateTime.Now.Subtract(DeletableLastActivityThreshold);

            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
              (context) =>
              {
                  // delete deletable items
                  int deletableUploadItems = context.UploadItems.RemoveAll(x => x.IsDeletable() && x.LastActivity.GetValueOrDefault(DateTime.MaxValue) < deletableThreshold);
                  int deletableDownloadItems = context.DownloadItems.RemoveAll(x => x.IsDeletable() && x.LastActivity.GetValueOrDefault(DateTime.MaxValue) < deletableThreshold);

                  Log(string.Format("ReleaseZombieTransfers Removed {0} Deletable Uploads and {1} Deletable Downloads", deletableUploadItems, deletableDownloadItems));

                  // any null LastActivity means no active agent is controlling that item...
                  var inactiveAgents = context.Agents.Where(x => x.LastActivity == null).ToList();

                  foreach (Agent agent in inactiveAgents)
                  {
                      // The Id is copied into a local so each item query filters on a plain int
                      // value.
                      int agentId = agent.Id;

                      // release zombie items
                      foreach (UploadItem uploadItem in context.UploadItems.Where(x => x.AgentId == agentId))
                      {
                          // Clearing AgentId releases the item so another agent can claim it
                          // later; the item row itself is kept.
                          uploadItem.AgentId = null;
                      }

                      foreach (DownloadItem downloadItem in context.DownloadItems.Where(x => x.AgentId == agentId))
                      {
                          downloadItem.AgentId = null;
                      }
                  }

                  context.SubmitChanges();
              },
              string.Format("{0}TransferAgent.ReleaseZombieTransfers", AgentType)
            );
        }

        /// <summary>
        /// 1,048,576 bytes in a megabyte, held as a double for fractional size arithmetic.
        /// </summary>
        private const double Megabytes = 1048576;
        #endregion
    }
}
