/*
 * Runs one pass of the transfer agent. Execute creates a fresh cancellation source, clears the
 * continue and break flags and awaits ExecuteCore, then marks the agent inactive in the transfers
 * data context when a user name is saved. ExecuteCore checks CanContinueExecution between setup
 * steps: data-context acquisition, authentication reset, activation, zombie cleanup and session
 * restore. It then loops, transferring the current item until none remains or a transfer returns
 * false. Background network checks set InitialNetworkChecksCompleted, which
 * EnsureCurrentItemToTransfer waits on before it falls back to a camera roll inventory.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models;
using Microsoft.Phone.BackgroundTransfer;
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Ixnotia.Locker.WP8.Common
{
  public abstract partial class TransferAgent
  {
    public virtual async Task Execute(string reason)
    {
      Log(string.Format("Execute {0}", reason));

      // The source is replaced on every call and kept in a property, so cancelling it stops only
      // the run that created it.
      ExecutionCancellationTokenSource = new CancellationTokenSource();
      var cancellationToken = ExecutionCancellationTokenSource.Token;

      ContinueToNextExecution = false;
      BreakExecution = false;

      try
      {
        await ExecuteCore(cancellationToken).ConfigureAwait(false);
      }
      catch (OperationCanceledException oex)
      {
        Log("Execute Exception Cancelled: " + oex);

        // An exception skips the Deactivate at the end of ExecuteCore, so the session listener
        // turned on there is switched off here; both exception kinds get the same handling.
        ListenToSession(false);
      }
      catch (Exception ex)
      {
        Log("Execute Exception: " + ex);

        ListenToSession(false);
      }

      // Runs after success or failure alike, and its own try keeps a failure here from escaping
      // Execute.
      try
      {
        if (!string.IsNullOrEmpty(ServiceLocator.Get<ILockerSettings>().UserName))
        {
          int timeout = AcquisitionTimeoutMilliseconds;

          // The lambda runs against the context within the acquisition timeout; the last argument
          // is a label built from AgentType.
          TransfersDataContext.Using(timeout, (context) =>
            {
              RegisterActive(context, false);
            },
            string.Format("{0}TransferAgent.Execute RegisterActive False", this.AgentType));
        }
      }
      catch (Exception ex)
      {
        Log("Execute Exception: " + ex);
      }
    }

    protected async Task ExecuteCore(CancellationToken cancellationToken)
    {
      Log("ExecuteCore");

      if (CanContinueProcessing() == false)
      {
        Log("ExecuteCore: ABORT: CanContinueProcessing FALSE");

        return;
      }

      Log("ExecuteCore: Starting Internet Connection Checks...");

      // Cleared before the background checks start, so EnsureCurrentItemToTransfer waits for this
      // run's checks rather than an earlier run's result.
      InitialNetworkChecksCompleted = false;

      // Run CheckIsNetworkAvailable and CheckIsWiFiConnected in the background and ensure they both complete so we
      //  can be sure not to have a race such that UploadItem gets called without CheckIsNetworkAvailable having
      //  returned.
#pragma warning disable 4014
      Task.Run(async () =>
        {
          {
            var availabilityCheck = NetworkServices.Instance.CheckIsNetworkAvailableAsync(true);
            var wifiCheck = NetworkServices.Instance.CheckIsWiFiConnectedAsync(true);

            // With cellular uploads disallowed, the Wi-Fi result matters as well, so both checks
            // must finish; otherwise only availability is awaited, though the Wi-Fi check still
            // runs.
            if (UserSettings.EasyUploadAllowCellular == false)
            {
              await Task.WhenAll(availabilityCheck, wifiCheck);

              InitialNetworkChecksCompleted = true;

              Log("ExecuteCore: IsNetworkAvailable and IsWiFiConnected Checks Complete");
            }
            else
            {
              await availabilityCheck;

              InitialNetworkChecksCompleted = true;

              Log("ExecuteCore: IsNetworkAvailable Check Complete");
            }
          }
        });
#pragma warning restore 4014

      // Returning at any of these checks skips Deactivate and the item loop.
      if (CanContinueExecution() == false)
      {
        return;
      }

      if (CanTransfersDataContextBeAcquired() == false)
      {
        Log("ExecuteCore: ABORT: TransfersDataContext cannot be acquired");

        return;
      }

      if (CanContinueExecution() == false)
      {
        return;
      }

      ResetAuthenticationState();

      if (CanContinueExecution() == false)
      {
        return;
      }

      if (Activate() == false)
      {
        Log("ExecuteCore: ABORT: Activate Failed");

        return;
      }

      if (CanContinueExecution() == false)
      {
        return;
      }

      if (CanContinueExecution() == false)
      {
        return;
      }

      TerminateZombieAgents();

      if (CanContinueExecution() == false)
      {
        return;
      }

      ReleaseZombieTransfers();

      if (CanContinueExecution() == false)
      {
        return;
      }



      // A changed stored AtsToken discards the cached Session, so the block below rebuilds it from
      // the new token and saved cookies.
      if (ServiceLocator.Get<ILockerSettings>().AtsToken != AtsToken)
      {
        Log("ExecuteCore: Resetting AtsToken");

        Session = null;
        AtsToken = ServiceLocator.Get<ILockerSettings>().AtsToken;
      }

      if (Session == null)
      {
        Log("ExecuteCore: Creating new Session");

        Session = new WP8ApiSession();
        Session.RestoreSavedState(
          ServiceLocator.Get<ILockerSettings>().AtsToken,
          UserSettings.Remembered,
          ServiceLocator.Get<ILockerSettings>().TransferAgentCookieFileName);
      }
      else
      {
        Log("ExecuteCore: Re-using existing Session");
      }



      ListenToSession(true);

      // Without a way to reauthenticate no transfer can proceed, so the agent deactivates and
      // returns.
      if (Session.CanReAuthenticate() == false)
      {
        Log("ExecuteCore: ABORT: CanReAuthenticate FALSE (No Saved AtsToken)");

        Deactivate();

        return;
      }



      if (CanContinueExecution() == false)
      {
        return;
      }

      await EnsureCurrentItemToTransfer().ConfigureAwait(false);

      // The loop ends when no item remains, when CanContinueProcessing rejects the item for
      // InitializeTransferFile, or when a transfer returns false.
      while (CurrentItem != null &&
        CanContinueProcessing(CurrentItem, TransferAgentProcessingActions.InitializeTransferFile)
        )
      {
        if (CurrentItem is UploadItem)
        {
          UpdateUploadProgress(CurrentItem as UploadItem);
        }

        if (await TransferItem(CurrentItem).ConfigureAwait(false) == false)
        {
          Log("ExecuteCore: ABORT: TransferItem FALSE");

          break;
        }

        await EnsureCurrentItemToTransfer().ConfigureAwait(false);
      }

      // Null means nothing is left to transfer; otherwise an item remains after an abort and its
      // ownership is released instead of staying with this agent.
      if (CurrentItem == default(TransferItem))
      {
        Log("ExecuteCore: ABORT: CurrentItem NULL");

        UploadProgress = default(UploadProgressInfo);
      }
      else
      {
        Log("ExecuteCore: ReleaseOwnership");

        ReleaseOwnership(CurrentItem);
      }

      Deactivate();

      Log("ExecuteCore - DONE");
    }

    /// <summary>
    /// Refreshes the queue from the camera roll when allowed, then reads the current item either
    /// way, so the result can still be null.
    /// </summary>
    protected async Task<TransferItem> GetCurrentItemAfterCameraRollInventory()
    {
      if (CanStartCameraRollInventory())
      {
        Log("GetCurrentItemAfterCameraRollInventory Starting CameraRollInventory...");

        await DoCameraRollInventory().ConfigureAwait(false);

        Log("GetCurrentItemAfterCameraRollInventory CameraRollInventory Complete");
      }
      else
      {
        Log("GetCurrentItemAfterCameraRollInventory Cannot Start CameraRollInventory");
      }
      return GetCurrentItem();
    }

    /// <summary>
    /// Polls once a second while there is no item and the checks are unfinished. For example, with
    /// an empty queue and checks finishing at 2.5 s, it waits three times, runs the inventory once
    /// and stops, even if that yields null.
    /// </summary>
    protected async Task EnsureCurrentItemToTransfer()
    {
      do
      {
        // The assignment inside the test stores the item before it is compared.
        if ((CurrentItem = GetCurrentItem()) != default(TransferItem))
        {
          break;
        }

        if (InitialNetworkChecksCompleted == true)
        {
          Log("CurrentItem NULL with InitialNetworkChecksCompleted. GetCurrentItemAfterCameraRollInventory...");

          CurrentItem = await GetCurrentItemAfterCameraRollInventory().ConfigureAwait(false);

          break;
        }

        Log("CurrentItem NULL without InitialNetworkChecksCompleted. Waiting for InitialNetworkChecksCompleted...");

        await Task.Delay(1000).ConfigureAwait(false);
      }
      while (CurrentItem == default(TransferItem) &&
        CanContinueProcessing());
    }

    /// <summary>
    /// Returns false for an item that is not an upload, and that ends the transfer loop (the
    /// downloads of TransferAgent.KnownErrorsAndDownload.OtherVersion.cs and TransferAgent.ChunkedDownloadAndUpload.OtherVersion.cs are of another version).
    /// </summary>
    protected async Task<bool> TransferItem(TransferItem item)
    {
      UploadItem uploadItem = item as UploadItem;

      // Only uploads are transferred; any other item, null included, returns false.
      if (uploadItem != default(UploadItem))
      {
        return await UploadItem(uploadItem).ConfigureAwait(false);
      }

      return false;
    }
  }
}
