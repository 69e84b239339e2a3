// TransferAgent of another version: Execute, ExecuteCore, EnsureCurrentItemToTransfer and GetCurrentItemAfterCameraRollInventory.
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
using Ixnotia.Locker.Model;
using Ixnotia.Locker.Agents;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        /// <summary>
        /// Execute follows a fixed order. It acquires the database, settles the retry count of any
        /// leftover current item, cleans up zombies, and then scans device media. Exceptions are
        /// logged and swallowed, so callers always get a completed task.
        /// </summary>
        public virtual async Task Execute(string reason)
        {
            try
            {
                if (App.Initialized == false)
                {
                    return;
                }

                // A fresh cancellation source is created for each execution, so a Stop from an
                // earlier run does not cancel this one. BreakExecution, however, is never cleared
                // here.
                ExecutionCancellationTokenSource = new CancellationTokenSource();

                if (CanTransfersDataContextBeAcquired() == false)
                {
                    Log("Execute: Could not acquire TransfersDataContext");
                    BreakExecution = true;
                    return;
                }

                CallIfCurrentTransferItemExists(() =>
                {
                    TransferItem currentItem = GetCurrentItem(); 
                    // Below MaxErrorRetries (5) the item stays current and is retried. At 5 or
                    // more it is marked cancelled instead.
                    if (currentItem.Retries < MaxErrorRetries)
                    {
                        // Update the retries but carry on processing...
                        Log("Execute CurrentItem retries: " + currentItem.Retries++);

                        // Flag for re-processing, give previous agents a minute to finish
                        if (currentItem.LastActivity.HasValue && currentItem.LastActivity.Value.Add(TimeSpan.FromMinutes(1)) <= DateTime.Now)
                        {
                            Log("Execute retrying WithTimeout CurrentItem LastActivity: " + currentItem.LastActivity.GetValueOrDefault(DateTime.MaxValue).ToString());
                            currentItem.ProcessWithTimeout = true;
                        }

                        // Persists the incremented retry count and the timeout flag before
                        // returning from the callback.
                        TransferItem.Update(currentItem);

                        return;
                    }

                    #region Item has expired
                    // Mark the item as failed and move on to the next item
                    try
                    {
                        currentItem.Cancelled = true;
                        currentItem.CancelledBy = CancellationTrigger.MaxRetriesAttempted;

                        TransfersDataContext.Using((context) =>
                        {
                            // Only one CancellationReason row is kept per trigger, so repeated
                            // failures of the same kind do not add duplicates. The same pattern is
                            // used for every trigger below.
                            if (context.CancellationReasons.SingleOrDefault(x => x.CancellationTrigger == (int)CancellationTrigger.MaxRetriesAttempted) == null)
                            {
                                context.CancellationReasons.InsertOnSubmit(new CancellationReason(CancellationTrigger.MaxRetriesAttempted, "Maximum Retry Errors Exceeded"));
                                context.SubmitChanges();
                            }
                        },
                          string.Format("{0}TransferAgent.Execute.<Error Context>", AgentType)
                        );
                    }
                    catch (Exception excep)
                    {
                        // Log that there was an error updating the TransferItem but carry on
                        Log(excep);
                    }
                    #endregion
                });

                // Clean up zombie agents and unowned transfer items
                TerminateZombieAgents();
                // Runs after TerminateZombieAgents so that agents it just nulled have their items
                // released in the same execution.
                ReleaseZombieTransfers();

                // The flag is reset so the first ExecuteCore pass applies the full network checks
                // again.
                InitialNetworkChecksCompleted = false;
                await ProcessDeviceMedia(() => { InitialNetworkChecksCompleted = false; });

                if (ServiceLocator.Get<ILockerSettings>().SignedIn == false)
                {
                    BreakExecution = true;
                }

            }
            catch (Exception executeExcep)
            {
              Log(executeExcep);
            }
        }
        /// <summary>
        /// The first pass claims an item and checks network conditions. Then up to 100 transfers
        /// run, and any error ends the loop so the next pass re-reads the current item.
        /// </summary>
        protected virtual async Task ExecuteCore(CancellationToken token)
        {
          if(BreakExecution)
          {
            return;
          }

            try
            {
                await EnsureCurrentItemToTransfer();

                TransferItem currentItem = GetCurrentItem();

                if(currentItem == null)
                {
                  return;
                }
                
                // This gate applies only while InitialNetworkChecksCompleted is false. It requires
                // Wi-Fi even for items that would allow cellular.
                if (
                  InitialNetworkChecksCompleted == false
                  &&
                  (CanContinueProcessing(currentItem) == false || IsInternetConnected == false || IsWiFiConnected == false)
                )
                {
                    return;
                }
            }
            catch (Exception excep)
            {
                await Log(excep);
                Stop("ExecuteCore Exception");
                return;
            }
            finally
            {
                // The finally block sets the flag on every path, including the early returns and
                // the exception. Later passes skip the gate above until something resets the flag
                // to false.
                InitialNetworkChecksCompleted = true;
            }

            

            if (BreakExecution == true)
            {
                return;
            }

            try
            {
                if (CanContinueExecution() == false)
                {
                    return;
                }

                UploadProgress = new UploadProgressInfo();

                var attempts = 0;

                // Limit transfer agents to 100 individual transfers per execution in order to allow newer transfer agents to grab new items
                // Transfer agent will continue - not break, so that uploading can continue, even if there are hundreds or thousands of items waiting to be uploaded
                while (attempts < 100)
                {
                    attempts++;

                    if (CanContinueExecution() == false)
                    {
                        break;
                    }

                    // Clears the shared invalid-token marker if the token has changed since it was
                    // set, so a reauthentication lets this loop resume.
                    ResetAuthenticationState();

                    if (ShouldGarbageCollect == true)
                    {
                        GC.Collect();
                    }
                    
                    TransferItem currentItem = GetCurrentItem();

                    // "== true == false" evaluates as "== false": the loop ends when processing is
                    // not allowed.
                    if (CanContinueProcessing(currentItem) == true == false)
                    {
                        break;
                    }

                    #region Apply Current Item's Cached S3 Credentials To Session
                    // Cached upload credentials are pushed to the session and settings before
                    // every attempt, because a reauthentication may have replaced the token while
                    // the credentials stayed valid.
                    if (currentItem is UploadItem && Session != null)
                    {
                        var uploadItem = currentItem as UploadItem;

                        // Set the Credentials anyway in case AtsToken changed due to reauth (but Credentials haven't expired)...
                        if (uploadItem.UploadCredentials != null)
                        {
                            uploadItem.UploadCredentials.CloneTo(Session.S3Credentials);
                            ServiceLocator.Get<ILockerSettings>().UploadCredentials = uploadItem.UploadCredentials;
                        }
                    }
                    #endregion

                    try
                    {
                        RegisterActivity(currentItem);

                        // The token is read only when the source exists and is not cancelled, so a
                        // Stop racing with this line skips the transfer.
                        if ((ExecutionCancellationTokenSource == null || ExecutionCancellationTokenSource.IsCancellationRequested) == false)
                        {
                            await currentItem.Transfer(this, ExecutionCancellationTokenSource.Token);
                        }
                    }
                    #region Catch Web Exception
                    catch (WebException webExep)
                    {
                        await Log(webExep);

                        // Was a response even received?
                        if (webExep.Response != null)
                        {
                            HttpWebResponse response = webExep.Response as HttpWebResponse;

                            if (response != null)
                            {
                                Log(string.Format("ExecuteCore WebException StatusCode {0}", response.StatusCode));

                                switch (response.StatusCode)
                                {
                                    case HttpStatusCode.Forbidden:
                                        {
                                            // A 403 on an Easy Upload item after the user turned
                                            // Easy Upload off is treated as final. Any other 403
                                            // only triggers a token-state check and is retried on
                                            // the next pass.
                                            if (currentItem is EasyUploadItem && ServiceLocator.Get<ILockerSettings>().EasyUploadEnabled == false)
                                            {
                                                Log("ExecuteCore WebException HttpStatusCode Forbidden: User Cancelled EasyUpload".ToString());

                                                currentItem.Cancelled = true;
                                                currentItem.CancelledBy = CancellationTrigger.EasyUploadDisabled;
                                                TransferItem.Update(currentItem);

                                                TransfersDataContext.Using((context) =>
                                                {
                                                    if (context.CancellationReasons.SingleOrDefault(x => x.CancellationTrigger == (int)CancellationTrigger.EasyUploadDisabled) == null)
                                                    {
                                                        context.CancellationReasons.InsertOnSubmit(new CancellationReason(CancellationTrigger.EasyUploadDisabled, "Easy Upload Disabled"));
                                                        context.SubmitChanges();
                                                    }
                                                },
                                                  string.Format("{0}TransferAgent.ExecuteCore.TransfersDataContext.EasyUpload", AgentType)
                                                );
                                            }
                                            else
                                            {
                                                Log(string.Format("ExecuteCore WebException HttpStatusCode Forbidden - not EasyUploadEnabled: {0}", ServiceLocator.Get<ILockerSettings>().EasyUploadEnabled));
                                                ResetAuthenticationState();
                                            }

                                            GetCurrentItem();

                                            break;
                                        }
                                    // A 401 records the reason and refreshes the token in place.
                                    // The item is not cancelled, so it is retried with the new
                                    // token.
                                    case HttpStatusCode.Unauthorized:
                                        {
                                            Log(string.Format("ExecuteCore WebException HttpStatusCode Unauthorized Stopping with transfer retries: {0}", currentItem.Retries));


                                            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                                              (context) =>
                                              {
                                                  #region Register AtsTokenUnauthorized as Cancellation Reason
                                                  if (context.CancellationReasons.SingleOrDefault(x => x.CancellationTrigger == (int)CancellationTrigger.AtsTokenUnauthorized) == null)
                                                  {
                                                      context.CancellationReasons.InsertOnSubmit(new CancellationReason(CancellationTrigger.AtsTokenUnauthorized, "AtsToken Unauthorized"));
                                                      context.SubmitChanges();
                                                  }
                                                  #endregion
                                              },
                                            string.Format("{0}TransferAgent.ExecuteCore.CheckInvalidAtsToken", AgentType)
                                            );

                                            await ServiceLocator.Get<ILockerSettings>().RefreshAtsToken(null);

                                            if (string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().AtsToken))
                                            {
                                              Log("ExecuteCore AtsToken Revalidation FAILED!".ToString());
                                            }
                                            else
                                            {
                                              Log("ExecuteCore AtsToken Revalidation SUCCEEDED!".ToString());
                                            }

                                            GetCurrentItem();

                                            break;
                                        }
                                    // A 409 leaves the item as it is. It is not cancelled, and
                                    // only the usual retry handling applies.
                                    case HttpStatusCode.Conflict:
                                        {
                                            #region Internal Error or Detected in Another Location - Handle by Ignoring removing it from the queue
                                            Log(string.Format("ExecuteCore WebException HttpStatusCode Conflict Retries: {0}", currentItem.Retries));
                                            break;
                                            #endregion
                                        }

                                    #region Upload Quota Exceeded
                                    case (HttpStatusCode)507: // Insufficient Storage
                                        {
                                            #region CuploadUserQuota
                                            // Multipart uploads abort their outstanding part
                                            // requests and drop their upload URLs, so a later
                                            // attempt starts from the first part. The quota flag
                                            // also blocks all further uploads through
                                            // CanContinueProcessing.
                                            if (currentItem is UploadItemWithParts)
                                            {
                                                if (UploadQuotaExceeded == false)
                                                {
                                                    UploadQuotaExceeded = true;
                                                }

                                                ((UploadItemWithParts)currentItem).CancelOutstandingWebRequests();
                                                ((UploadItemWithParts)currentItem).ClearUlUrls("ExecuteCore InsufficientStorage"); // Start over
                                            }

                                            // Every upload is cancelled on 507, whether or not it
                                            // is multipart.
                                            if (currentItem is UploadItem || currentItem is EasyUploadItem)
                                            {
                                                Log("ExecuteCore InsufficientStorage UploadItem Cancelled");

                                                currentItem.Cancelled = true;
                                                currentItem.CancelledBy = CancellationTrigger.UploadStorageExceeded;
                                                TransferItem.Update(currentItem);

                                                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                                                  (context) =>
                                                  {
                                                      #region Register UploadStorageExceeded as Cancellation Reason
                                                      if (context.CancellationReasons.SingleOrDefault(x => x.CancellationTrigger == (int)CancellationTrigger.UploadStorageExceeded) == null)
                                                      {
                                                          context.CancellationReasons.InsertOnSubmit(new CancellationReason(CancellationTrigger.UploadStorageExceeded, "Upload Storage Quota Exceeded"));
                                                          context.SubmitChanges();
                                                      }
                                                      #endregion
                                                  },
                                                string.Format("{0}TransferAgent.ExecuteCore.InsufficientStorage", AgentType)
                                                );

                                            }
                                            break;
                                            #endregion
                                        }
                                    #endregion

                                    #region Download Quota Exceeded
                                    // The cast assumes 402 arrives only for download items. Any
                                    // other item type would throw InvalidCastException here, which
                                    // the outer catch would log.
                                    case HttpStatusCode.PaymentRequired:
                                        {
                                            #region CdownloadUserQuota
                                            Log("ExecuteCore PaymentRequired DownloadItem Cancelled");
                                            currentItem.Cancelled = true;
                                            currentItem.CancelledBy = CancellationTrigger.DownloadStorageExceeded;
                                            DownloadItem.Update((DownloadItem)currentItem);

                                            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                                              (context) =>
                                              {
                                                  #region Register DownloadStorageExceeded as Cancellation Reason
                                                  if (context.CancellationReasons.SingleOrDefault(x => x.CancellationTrigger == (int)CancellationTrigger.DownloadStorageExceeded) == null)
                                                  {
                                                      context.CancellationReasons.InsertOnSubmit(new CancellationReason(CancellationTrigger.DownloadStorageExceeded, "Download Storage Quota Exceeded"));
                                                      context.SubmitChanges();
                                                  }
                                                  #endregion
                                              },
                                            string.Format("{0}TransferAgent.ExecuteCore.PaymentRequired", AgentType)
                                            );
                                            break;
                                            #endregion
                                        }
                                    #endregion

                                    case HttpStatusCode.NotFound:
                                        {
                                            #region Handle Upload URLExpired
                                            // Download Url Expired?
                                            if (currentItem is DownloadItem && ((DownloadItem)currentItem).DlUrlRetries < 1)
                                            {
                                                Log(string.Format("ExecuteCore WebException DownloadItem DlUrl Expired DlUrl: {0} Retries (before increment) {1}", ((DownloadItem)currentItem).DlUrl, ((DownloadItem)currentItem).Retries));
                                                ((DownloadItem)currentItem).RequestNewDlUrl();
                                                ((DownloadItem)currentItem).DlUrlRetries++;
                                                DownloadItem.Update((DownloadItem)currentItem);
                                            }
                                            else
                                            {
                                                // Otherwise, have the item retry a few times in case upload server is temporarily down, or there are problems with S3/Upload Server
                                                Log(string.Format("ExecuteCore WebException DownloadItem DlUrl Expired but has DlUrlRetries MathChanged... monkey! DlUrl: {0}", ((DownloadItem)currentItem).DlUrl));
                                                currentItem.Cancelled = true;
                                                currentItem.CancelledBy = CancellationTrigger.DlUrlExpired;
                                                TransferItem.Update(currentItem);

                                                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                                                  (context) =>
                                                  {
                                                      #region Register DlUrlExpired as Cancellation Reason
                                                      if (context.CancellationReasons.SingleOrDefault(x => x.CancellationTrigger == (int)CancellationTrigger.DlUrlExpired) == null)
                                                      {
                                                          context.CancellationReasons.InsertOnSubmit(new CancellationReason(CancellationTrigger.DlUrlExpired, "Download Link Expired"));
                                                          context.SubmitChanges();
                                                      }
                                                      #endregion
                                                  },
                                                string.Format("{0}TransferAgent.ExecuteCore.DlUrlExpired", AgentType)
                                                );
                                            }
                                            #endregion
                                            break;
                                        }
                                    default:
                                        {
                                            Log(string.Format("Execute Doesn't handle (yet) response.StatusCode: {0}", response.StatusCode));
                                            break;
                                        }
                                }
                            }
                        }

                        // Saves the item state after any web error. Breaking out makes the next
                        // pass re-read the current item, which may now be cancelled or have a new
                        // link.
                        UpdateCurrentItem(currentItem);
                        break; // need to break out of the loop because the current upload item failed for some reason, so re-get the current item...
                    }
                    #endregion
                    #region Catch Exception
                    catch (Exception excep)
                    {
                        await Log(excep);

                        UpdateCurrentItem(currentItem);
                        break; // need to break out of the loop because the current upload item failed for some reason, so re-get the current item...
                    }
                    #endregion
                }
            }
            catch (Exception excep)
            {
                await Log(excep);
            }
        }

        /// <summary>
        /// Claims an item when none is current. Otherwise it only logs, and in both cases it
        /// finishes with a throttling delay. The whole claim runs inside one context so the
        /// ownership checks and the writes see the same rows.
        /// </summary>
        private async Task EnsureCurrentItemToTransfer()
        {
            try
            {
                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                    (context) =>
                    {
                        var currentItem = GetCurrentItem(context);
                        // The value is only logged: -1 means no item, 1 an upload, 2 a download.
                        int hash = currentItem == null ? -1 : (currentItem is UploadItem ? 1 : 2);

                        // Agent will only monitor MediaRoll for CameraRoll items if it doesn't already
                        // have a current transfer item to transfer.. 
                        if (currentItem == null)
                        {
                            var agent = context.Agents.Single(x => x.Id == (int)AgentType);
                            var attempts = 0; // circuit breaker...

                            // The loop makes up to 10 claim attempts of about a second each.
                            // Setting attempts above 10 or breaking ends it early.
                            do
                            {
                                attempts++;

                                MediaManager.AcquireDataContext();

                                // throttling?
                                Task.Delay(1000).Wait(); // Wait 1 second or listening for QueueItems will stop and agents will die due to inactivirty

                                {
                                    // agent and currentItem are references - needs local variable here so that all of the refreshes happen on the same reference
                                    currentItem = GetCurrentItem(context);

                                    if (currentItem != null)
                                    {
                                        // if agent.CurrentItem is null check if another agent has taken ownership
                                        context.Refresh(RefreshMode.KeepCurrentValues, context.Agents);
                                        context.Refresh(RefreshMode.KeepCurrentValues, context.UploadItems.Where(x => x.AgentId == agent.Id));
                                        context.Refresh(RefreshMode.KeepCurrentValues, context.DownloadItems.Where(x => x.AgentId == agent.Id));

                                        // Ownership holds only when this agent's CurrentItem still
                                        // equals the item's Id. Any mismatch means another agent
                                        // took it.
                                        if (agent.CurrentItem == null || agent.CurrentItem != currentItem.Id)
                                        {
                                            Log("Execute lost ownership of transfer item");
                                            break;
                                        }

                                        Log(string.Format("Execute has ownership of transfer item Agent: {0} Upload: {1} Download: {2}", agent.Id, agent.CurrentItem != null, agent.CurrentDownload != null));
                                        break; // the while
                                    }

                                    currentItem = GetCurrentItem(context);

                                    if (currentItem != null)
                                    {
                                        Log("Execute found another agent's current transfer item");
                                        break; // the while
                                    }
                                    else
                                    {
                                        Log("Execute didn't find another agent's current transfer item... checking queue");
                                    }


                                    #region Start Processing Upload & Download Queues
                                    // Easy Upload items are excluded from this queue. An item is
                                    // eligible when it is not cancelled, is owned by another agent
                                    // or none (or is flagged for timeout), and has been idle for
                                    // at least 6 seconds.
                                    var pendingUploadId = context.UploadItems.FirstOrDefault(x =>
                                      x.Id != null
                                      &&
                                      (x.IsDeletable() == false || x.GetLastActivity() < DateTime.Now.Subtract(TimeSpan.FromDays(24 * 5)))
                                      && x.CancelledBy == null
                                      && !(x is EasyUploadItem)
                                      && (x.AgentId == null || x.AgentId != agent.Id || x.ProcessWithTimeout)
                                      && (x.GetLastActivity() == null || (x.GetLastActivity() < DateTime.Now.Subtract(TimeSpan.FromMinutes(TransferAgent.ZombieAgentThreshholdMinutes))))
                                    );

                                    var firstUploadId = pendingUploadId == null ? -1 : pendingUploadId.Id;

                                    var pendingDownloadId = context.DownloadItems.FirstOrDefault(x => x.CancelledBy == null
                                      &&
                                      (x.IsDeletable() == false || x.GetLastActivity() < DateTime.Now.Subtract(TimeSpan.FromDays(24 * 5)))
                                      && (x.AgentId == null || x.AgentId != agent.Id || x.ProcessWithTimeout) // allow resuming of downloads - download affinity
                                      && (x.GetLastActivity() == null || (x.GetLastActivity() < DateTime.Now.Subtract(TimeSpan.FromMinutes(TransferAgent.ZombieAgentThreshholdMinutes))) ||
                                        (x.Priority == (int)TransferPriority.ImmediateUserRequest) // allow multiple agents to try to process immediate user requests in the case of failure
                                        ));

                                    var firstDownloadId = pendingDownloadId == null ? -1 : pendingDownloadId.Id;

                                    Log(string.Format("Execute pendingUploadId: {0} pendingDownloadId: {1}", firstUploadId, firstDownloadId));

                                    if (firstUploadId != -1 || firstDownloadId != -1)
                                    {
                                        // Uploads take precedence. A pending download is claimed
                                        // only when no upload qualifies.
                                        int currentTransferId = firstUploadId != -1 ? firstUploadId : firstDownloadId;

                                        Log(string.Format("Execute returned potential record primaryId: {0}", currentTransferId));

                                        if (currentTransferId != -1)
                                        {
                                            // The candidate is re-queried with the claim filters
                                            // so an item claimed between the two queries is not
                                            // taken. Unlike the first queries, these filters do
                                            // not check deletability.
                                            var refreshedDownloadItems = context.DownloadItems.Where(x =>
                                              x.CancelledBy == null
                                              &&

                                              (x.AgentId == null ||
                                              (x.AgentId != agent.Id || x.ProcessWithTimeout == true)
                                              )

                                                  &&
                                              (x.GetLastActivity() == null || x.GetLastActivity() < DateTime.Now.Subtract(TimeSpan.FromMinutes(TransferAgent.ZombieAgentThreshholdMinutes)))


                                              );

                                            Log(string.Format("Execute refreshedDownloadItems.Count(): {0}", refreshedDownloadItems.Count()));

                                            var refreshedUploadItems = context.UploadItems.Where(x =>
                                              x.CancelledBy == null
                                              &&
                                              (x.AgentId == null || (x.AgentId != agent.Id || x.ProcessWithTimeout == true))
                                              &&
                                              (x.GetLastActivity() == null || x.GetLastActivity() < DateTime.Now.Subtract(TimeSpan.FromMinutes(TransferAgent.ZombieAgentThreshholdMinutes)))
                                              );



                                            Log(string.Format("Execute refreshedUploadItems.Count(): {0}", refreshedUploadItems.Count()));

                                            TransferItem retrievedItem = refreshedUploadItems.ToList().SingleOrDefault(x => x.Id == currentTransferId);

                                            #region Try to find DownloadItem representation
                                            if (retrievedItem == null)
                                            {
                                                retrievedItem = refreshedDownloadItems.ToList().SingleOrDefault(x => x.Id == currentTransferId);
                                            }
                                            #endregion

                                            if (retrievedItem != null)
                                            {
                                                // Items created within the last 5 hours are promoted
                                                // to immediate priority when claimed. For example,
                                                // an item created at 09:00 is promoted if claimed
                                                // before 14:00.
                                                if (retrievedItem.CreatedAt >= DateTime.Now.Add(TimeSpan.FromHours(-5)))
                                                {
                                                    retrievedItem.Priority = (int)TransferPriority.ImmediateUserRequest;
                                                    Log("Execute prioritizing transfer to immediate based on time");
                                                }

                                                retrievedItem.AgentId = agent.Id;

                                                try
                                                {
                                                    // The first submit writes the item's AgentId. Only
                                                    // after it succeeds is the agent's own CurrentItem
                                                    // checked and set.
                                                    context.SubmitChanges();

                                                    if (agent.CurrentItem != null) // Another agent beat this one to the queue, so give up, and let the other processor handle this
                                                    {
                                                        // A value above 10 ensures the do-while ends even
                                                        // though the break already leaves it.
                                                        attempts = 11; // Give up - this processor didn't, so start over

                                                        Log("Execute loser to another agent for take ownership of pendingUploadAndDownloadId ???!");

                                                        break; // the while
                                                    }

                                                    // This second submit publishes the claim. Other
                                                    // agents compare against CurrentItem when checking
                                                    // ownership.
                                                    agent.CurrentItem = retrievedItem.Id; // Inform other processors that they should stand down...
                                                    agent.LastActivity = DateTime.Now; // bump up the activity so this agent doesn't get terminated while it's still alive, just slow
                                                    context.SubmitChanges();



                                                    currentItem = retrievedItem;
                                                    SetCurrentItem(currentItem);
                                                    break; // the while
                                                }
                                                catch (Exception excep)
                                                {
                                                    // A failed submit may still leave a current item
                                                    // visible through this context, for example when
                                                    // another write won. That item is then used instead
                                                    // of retrying.
                                                    currentItem = GetCurrentItem(context);

                                                    if (currentItem != null)
                                                    {
                                                        Log("Execute Exception, but a current item was found for this context instance");
                                                        break; // the while
                                                    }

                                                    Log(excep);
                                                }
                                            }
                                            else
                                            {
                                                Log("Execute found a pending item (not yet sure) claimed by another agent, trying next...");
                                            }
                                        }

                                    }
                                    #endregion
                                }
                            } while (attempts < 10);

                            // throttling?
                            Task.Delay(1000).Wait(); // Wait 1 second or listening for QueueItems will stop and agents will die due to inactivirty

                            Log(string.Format("Execute currentItem == NULL: {0} Type: {1}", (currentItem == null).ToString(), currentItem != null ? currentItem.GetType().ToString() : "NULL"));
                        }
                        else
                        {
                            Log(string.Format("Execute already currentItem: {0}", hash));

                            if(currentItem is DownloadItem)
                            {
                              Log(string.Format("Execute!!! already currentItem ISDOWNLOAD: {0}", ((DownloadItem)currentItem).Id));
                            }
                        }
                    },
                    string.Format("{0}TransferAgent.Execute", AgentType)
                );

                CallIfCurrentTransferItemExists(() =>
                {
                    TransferItem currentItem = GetCurrentItem();

                    // Items not flagged for timeout processing, and name-collision shares, get an
                    // extra 500 ms pause before transfer. Items resuming after a stall proceed
                    // without it.
                    switch (((currentItem is UploadItem && !((UploadItem)currentItem).ProcessWithTimeout) ||
                      (currentItem is DownloadItem && !((DownloadItem)currentItem).ProcessWithTimeout)
                      ) ||
                      (int)TransferPriority.SmartShareUploadNameCollision == (currentItem is UploadItem ? ((UploadItem)currentItem).Priority :
                      currentItem is DownloadItem ? ((DownloadItem)currentItem).Priority : 0))
                    {
                        case true:
                            {
                                Task.Delay(500).Wait();
                                return;
                            }
                    };
                });

                // Throttling before starting next transfer...
                if (Ixnotia.Locker.WP8.Common.TransferItem.HasImmediateItems())
                {
                    Task.Delay(150).Wait();
                }
                else if (Ixnotia.Locker.WP8.Common.TransferItem.HasImmediateEasyUploadItems())
                {
                    Task.Delay(300).Wait();
                }
                else
                {
                    Task.Delay(1000).Wait();
                }
            }
            catch (Exception excep)
            {
                await Log(excep);
            }


            return;
        }
        /// <summary>
        /// Repeats the camera roll and cache checks until an item is current, the 60-second limit
        /// passes, or a stop condition is met. Returns null whenever it stops.
        /// </summary>
        protected async Task<TransferItem> GetCurrentItemAfterCameraRollInventory()
        {

            // Limit to 1 minute of processing otherwise this transfer agent's shutting it down for good
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            
            // Keep checking Camera Roll and Downloads for Pending Items until one is found
            // Or until there are explicitly no Pending Items and:
            // a) Easy Upload is off; OR
            // b) Disk Usage over Quota
            bool continueToNextSkydriveRequest;
            TransferItem currentItem;
                       
            do
            {
                continueToNextSkydriveRequest = false;
                ContinueToNextExecution = false;

                // This is a hard limit of 60 seconds of elapsed time per call. When it is reached
                // the agent stops entirely rather than just returning.
                if (stopwatch.Elapsed.TotalSeconds >= 60)
                {
                    Log("Stopping359");
                    Stop("CameraRoll Inventory Timeout");
                    return null;
                }

                if (!CanContinueExecution())
                {
                    Log("!CanContinueExecution");
                    return null;
                }

                #region Reset STATIC Common methods
                ResetAuthenticationState();

                if (ShouldGarbageCollect == true)
                {
                  GC.Collect();
                }
                #endregion

                currentItem = GetCurrentItem();

                if (CanContinueProcessing(currentItem) == false)
                {                  
                  // The Stop calls inside this if run only when TryUsing returns true, independent
                  // of which branch the callback took.
                  if(
                    TransfersDataContext.TryUsing(AcquisitionTimeoutMilliseconds,
                    (context) =>
                    {
                        TransferItem firstCameraRollItem = GetFirstAvailableCameraRollItem(context);

                        // Easy Upload being off ends the agent only when there is no camera roll
                        // item or the first one was already attempted. Otherwise the next
                        // execution is signalled.
                        if ((firstCameraRollItem == null || (firstCameraRollItem is UploadItem && (firstCameraRollItem as UploadItem).HasBeenAttempted))
                            &&
                            UserSettings.EasyUploadEnabled == false  // Check one last time if they've disabled it and exit accordingly
                        )
                        {
                            Log("Stopping469");
                            Stop("Current item is null and Easy Upload is disabled " + (!UserSettings.EasyUploadEnabled).ToString());
                            return;
                        }

                        Log("Stopping473");
                        ContinueToNextExecution = true;
                    },
                    $"{AgentType}TransferAgent.CanContinueProcessing=false"))
                    {
                      if(ServiceLocator.Get<ILockerSettings>().UseAutoSmartShare == false)
                      {
                        Stop("AutoSmartShare is not enabled");
                      }
                      else
                      {
                        Stop("No Camera Roll items from last check");
                      }
                    }                  
                }

                #region Connection & Cellular + WiFi Settings Checks
                if (!IsInternetConnected)
                {
                    Log("Stopping4");
                    SetUserStatus(AgentType + " Transfer Agent detected a lack of internet connectivity");
                    Stop("No Internet");
                    return null;
                }

                // Without Wi-Fi while cellular is disallowed, the pass is skipped rather than
                // stopped. The loop condition below depends on continueToNextSkydriveRequest being
                // true.
                if (!UserSettings.EasyUploadAllowCellular && !IsWiFiConnected)
                {
                    Log("Stopping5");
                    SetUserStatus(AgentType + " Transfer Agent detected a lack of WiFi connectivity and is configured to only transfer over WiFi");

                    continueToNextSkydriveRequest = true;
                    ContinueToNextExecution = true;

                    // Wait a second before passing over to the next call...
                    await Task.Delay(500);
                }
                #endregion


                if (continueToNextSkydriveRequest == false && ContinueToNextExecution == false)
                {

                  // The next cache page is fetched only when the local cache is empty and a
                  // continuation URL remains.
                  if (ServiceLocator.Get<ILockerSettings>().UseSkydriveSmartShare == true && UserSettings.EasyUploadEnabled == true
                      &&
                      SkyDive.CachedItemCount == 0 && SkyDive.ContinuationUrl != null)
                  {
                    // Cache fetches are spaced at least 15 seconds apart. For example, after an
                    // attempt at 12:00:00 the next is allowed from 12:00:15.
                    if (SkyDive.LastCacheAttempt == null || SkyDive.LastCacheAttempt.Value.Add(TimeSpan.FromSeconds(15)) <= DateTime.Now)
                    {
                        SkyDive.LastCacheAttempt = DateTime.Now;

                        // Retrieve another 100 items in prep for the user's next Manual Sync
                        var task = await SkyDive.RetrieveDriveItems(SkyDive.ContinuationUrl, count: 100);

                        var retrievedCachedItems = task.ToList();

                        if(retrievedCachedItems != null)
                        {
                            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds,
                                (context) =>
                                {
                                    // Submit as upload item...
                                    retrievedCachedItems.ForEach(cachedItem =>
                                    {
                                        // Items are de-duplicated by file name only, so a
                                        // different file with the same name is skipped.
                                        var existsByFileName = UploadItem.ExistsByFileName(cachedItem.DeviceMediaItem.FileName, context);

                                        if (existsByFileName == false)
                                        {
                                            // Cached items are queued with IgnoreExpiration
                                            // priority. The SkyDrive expiration is ignored for
                                            // them as well.
                                            cachedItem.Priority = (int)TransferPriority.IgnoreExpiration;
                                            cachedItem.IgnoreSkyDriveExpiration = true;

                                            context.UploadItems.InsertOnSubmit(cachedItem);
                                            context.SubmitChanges();
                                        }
                                    });

                                },
                                $"{AgentType}TransferAgent.GetCurrentItemAfterCameraRollInventory.SkyDriveSmartShare.TryUsing"
                            );
                        }
                    }
                    
                  }

                  if(CanStartCameraRollInventory())
                  {
                      await ProcessDeviceMedia(() =>
                      {
                          InitialNetworkChecksCompleted = false;
                      });
                 
                      await ProcessCameraRollFiles(() =>
                      {
                          InitialNetworkChecksCompleted = false;
                      });
                  }

                  // Camera roll processing may have cleared the flag already. It is reset here on
                  // every pass, so the next ExecuteCore repeats the network gate.
                  InitialNetworkChecksCompleted = false; // Ensure it resets before every use...
                  

                  // Process Suspended Items
                  if (currentItem != null && currentItem.CancelledBy == null)
                  {
                      // An item with earlier failures gets a fresh retry budget and the timeout
                      // flag, so it resumes instead of hitting the 5-retry cancellation.
                      if (currentItem.Retries > 0)
                      {
                          currentItem.Retries = 0;
                          currentItem.ProcessWithTimeout = true;

                          TransferItem.Update(currentItem);
                          SetCurrentItem(currentItem);

                          Log(string.Format("GetCurrentItemAfterCameraRollInventory Resuming currentItem.Id: {0}", currentItem.Id));
                      }
                  }
              }

              currentItem = GetCurrentItem();

              // Having no current item and no skip requested means everything is drained. The
              // cache and continuation URL are cleared so the next run starts the listing from the
              // beginning.
              if (currentItem == null && continueToNextSkydriveRequest == false && ContinueToNextExecution == false)
              {
                TransfersDataContext.Using(
                  (context) =>
                  {
                    SkyDive.ClearCache();
                    SkyDive.LimitQueryCount = false;
                    SkyDive.ContinuationUrl = null;
                  },
                  $"{AgentType}TransferAgent.GetCurrentItemAfterCameraRollInventory.<Cancellation before core>"
                );

                Log("GetCurrentItemAfterCameraRollInventory end of CL & Downloads - still processing continuationUrl on skydrive");
                Stop("GetCurrentItemAfterCameraRollInventory end of CL & Downloads");
              }

            } while ((
              currentItem == null 
              ||
              (NetworkServices.Instance.ConnectivityChanged == true && NetworkServices.Instance.IsWifiConnected == false && UserSettings.EasyUploadAllowCellular)              
            )
            && CanContinueExecution() 
            && continueToNextSkydriveRequest == true);


            Log(string.Format("GetCurrentItemAfterCameraRollInventory CurrentItemType {0}", currentItem != null ? currentItem.GetType().ToString() : "NULL"));
            
            if(currentItem is UploadItem)
            {
              Log(string.Format("GetCurrentItemAfterCameraRollInventory UploadItem Retries {0}", ((UploadItem)currentItem).Retries.ToString()));
            }

            if (currentItem is DownloadItem)
            {
              Log(string.Format("GetCurrentItemAfterCameraRollInventory DownloadItem Retries {0}", ((DownloadItem)currentItem).Retries.ToString()));
            }

            if (currentItem == null)
            {
              Log("GetCurrentItemAfterCameraRollInventory currentItem == null");
            }


            return currentItem;
        }
    }
}
