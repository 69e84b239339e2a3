/*
 * Prepares uploads and finds new camera roll files for the transfer agent. InitUpload gets an
 * upload token and then an upload id for an UploadItem, skipping any step whose value is already
 * stored, and saves each result through TransfersDataContext.Using so a later attempt can resume.
 * On failure it records retry or error state on the item and returns false. DoCameraRollInventory
 * loads the transfer context, reads camera roll files newer than the latest easy-upload date, and
 * groups them by base name into DeviceMediaItems. Each item goes to HandleDeviceMediaItem, and the
 * context's upload items are then saved in one write.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Data;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.WP8.Common.Utility;
using Ixnotia.Locker.WP8.Common.EasyUpload;
using System.Collections.Generic;
using Windows.Storage;
using System.Linq;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        private async Task<bool> InitUpload(UploadItem item, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(item.UcmToken))
            {
                // Runs only when no token is stored, so a resumed upload reuses the persisted
                // token and goes straight to the upload id step.
                using (var apiOp = new GetUploadToken(Session))
                {
                    await apiOp.Execute(cancellationToken).ConfigureAwait(false);

                    // Activity is recorded after every call, whether it succeeded or not.
                    RegisterActivity(item, "GetUploadToken");

                    // The call counts as failed unless Succeeded is exactly true.
                    if (apiOp.Succeeded != true)
                    {
                        // If no token can be had, the partial upload is dropped. Clearing the
                        // content fields, the upload id and Transferred makes the next attempt start
                        // again from byte zero.
                        TransfersDataContext.Using(
                                               AcquisitionTimeoutMilliseconds,
                                               context => 
                                               {
                                                   item.ContentId = null;
                                                   item.ContentUrl = null;

                                                   item.Transferred = 0;

                                                   item.UcmId = null;
                                                   Persist(item, context);
                                               },

                                               string.Format("{0}TransferAgent.InitUpload-GetUploadToken-Retrying", AgentType));

                        return false;
                    }

                    string ucmToken = apiOp.Result.Token;


                    // Renew Session Support
                    var session = apiOp.GetSessionOnSuccess();

                    if (session != null)
                    {
                        Session = session;

                        Log(string.Format("InitUpload GetUploadToken used GetSessionOnSuccess"));
                    }


                    // The token is persisted before the id is requested, so if the next step
                    // fails, a later attempt reuses this token instead of asking for a new one.
                    TransfersDataContext.Using(
                                               AcquisitionTimeoutMilliseconds,
                                               context => { item.UcmToken = ucmToken; Persist(item, context); },

                                               string.Format("{0}TransferAgent.InitUpload-UcmToken", AgentType));

                    Log(string.Format("InitUpload File {0} GetUploadToken {1}", item.GetName(), ucmToken));
                }
            }

            // Skipped when an id is already stored. This happens on a resumed upload, or right
            // after the token step above.
            if (string.IsNullOrEmpty(item.UcmId))
            {
                // The upload id is requested with the stored token, the file name and the total
                // size, with Total cast to long.
                using (var apiOp = new GetUploadId(item.UcmToken, item.GetName(), (long)item.Total, Session))
                {
                    await apiOp.Execute(cancellationToken).ConfigureAwait(false);

                    RegisterActivity(item, "GetUploadId");

                    if (apiOp.Succeeded != true)
                    {
                        // Starts as the generic Retrying state. Error codes that are not handled
                        // below keep this value and fall through to the block after the switch.
                        var errorDetail = TransferAgentErrorStates.Retrying.ToString();

                        var apiError = apiOp.Error;

                        if (apiError != null)
                        {
                            Log(string.Format("InitUpload File {0} GetUploadId Api Error {1}", item.GetName(), item.Error));

                            // The API error code is mapped to a PartialUploadErrorCodes value, and
                            // the switch picks the recovery for it.
                            var errorCode = ApiErrorCodes.TryParse<PartialUploadErrorCodes>(apiError.Code);

                            switch (errorCode)
                            {
                                // These codes only swap in a readable error string and then break.
                                // They still reach the generic block after the switch, which
                                // resets the retry schedule.
                                case PartialUploadErrorCodes.Unkown:
                                case PartialUploadErrorCodes.UploadTokenMissing:
                                case PartialUploadErrorCodes.ObjectCouldNotBeFound:

                                    errorDetail = GetTransferItemErrorString(apiError);

                                    break;

                                // When the token has expired, both the token and the id are
                                // cleared, so the next call fetches a new token before a new id.
                                // Error holds the Retrying string, and the retry count is left as
                                // it was.
                                case PartialUploadErrorCodes.UploadTokenExpired:

                                    TransfersDataContext.Using(
                                                    AcquisitionTimeoutMilliseconds,

                                                    context =>
                                                    {
                                                        item.UcmToken = null;

                                                        item.UcmId = null;

                                                        item.Error = errorDetail;
                                                        Persist(item, context);
                                                    },

                                                    string.Format("{0}TransferAgent.InitUpload-UploadTokenExpired", AgentType));

                                    return false;

                                // When the upload is too large, all upload progress is wiped:
                                // content, transcoding status, token and id. The retry schedule is
                                // also reset, and the item is left with the readable error.
                                case PartialUploadErrorCodes.UploadObjectTooLarge:

                                    errorDetail = GetTransferItemErrorString(apiError);

                                    TransfersDataContext.Using(
                                                               AcquisitionTimeoutMilliseconds,

                                                               context =>
                                                               {
                                                                   item.ContentId         = null;
                                                                   item.ContentUrl        = null;
                                                                   item.TranscodingStatus = null;

                                                                   item.UcmToken = null;

                                                                   item.UcmId = null;

                                                                   item.RetryCount       = 0;
                                                                   item.NextRetryDateTime = null;

                                                                   item.Error = errorDetail;
                                                                   Persist(item, context);
                                                               },

                                                               string.Format("{0}TransferAgent.InitUpload-UploadObjectTooLarge", AgentType));

                                    return false;

                                // When the quota is exceeded, the token and id are kept, the retry
                                // schedule is reset and the shared UploadQuotaExceeded flag is
                                // raised. That flag is cleared again only when a later GetUploadId
                                // succeeds.
                                case PartialUploadErrorCodes.UploadQuotaExceeded:

                                    errorDetail = GetTransferItemErrorString(apiError);

                                    TransfersDataContext.Using(
                                                               AcquisitionTimeoutMilliseconds,

                                                               context =>
                                                               {
                                                                   item.RetryCount        = 0;
                                                                   item.NextRetryDateTime = null;

                                                                   item.Error = errorDetail;
                                                                   Persist(item, context);
                                                               },

                                                               string.Format("{0}TransferAgent.InitUpload-UploadObjectTooLarge", AgentType));

                                    UploadQuotaExceeded = true;

                                    return false;
                            }
                        }

                        // The shared fallback for unmatched codes, for the three codes that break
                        // out of the switch, and for a failure with no API error. It resets
                        // RetryCount and NextRetryDateTime and stores errorDetail, keeping the
                        // token.
                        TransfersDataContext.Using(
                                                   AcquisitionTimeoutMilliseconds,

                                                   context =>
                                                   {
                                                       item.RetryCount        = 0;
                                                       item.NextRetryDateTime = null;

                                                       item.Error = errorDetail;
                                                       Persist(item, context);
                                                   },

                                                   string.Format("{0}TransferAgent.InitUpload-GetUploadId-Retrying", AgentType));

                        return false;
                    }

                    // A successful id request clears any earlier quota-exceeded state.
                    ResetUploadQuotaExceeded();


                    var uploadId = apiOp.UploadId;

                    TransfersDataContext.Using(
                                               AcquisitionTimeoutMilliseconds,
                                               context => { item.UcmId = uploadId; Persist(item, context); },

                                               string.Format("{0}TransferAgent.InitUpload-GetUploadId", AgentType));

                    Log(string.Format("InitUpload File {0} GetUploadId {1}", item.GetName(), uploadId));
                }
            }

            // Returns true only when both values are present after the steps above.
            return (string.IsNullOrEmpty(item.UcmId) == false
                        && string.IsNullOrEmpty(item.UcmToken) == false);
        }

        private async Task DoCameraRollInventory()
        {
            // Execution is checked here and again after loading, so a stop request ends the run
            // before the camera roll is read.
            if (CanContinueExecution() == false) return;


            TransfersDataContext transfersDataContext = null;

            // The callback only stores the context it receives. If Using does not run the
            // callback, the variable stays null and the check below ends the inventory.
            TransfersDataContext.Using
            (
                DefaultAcquisitionTimeoutMilliseconds,

                context => transfersDataContext = context,

                string.Format("{0}TransferAgent.DoCameraRollInventory Load", AgentType)
            );


            if (transfersDataContext == null)
            {
                Log("DoCameraRollInventory: TransfersDataContext NULL");

                return;
            }


            if (CanContinueExecution() == false) return;

            // A snapshot of the upload items that have no ContentId yet. HandleDeviceMediaItem
            // receives it alongside each device item.
            var queuedAndIncompleteUploadFiles = transfersDataContext.UploadItems
                                                                     .Where(x => !x.ContentId.HasValue)
                                                                     .ToArray();

            Log(string.Format("DoCameraRollInventory: Count of Queued and Incomplete UploadFiles Count: {0}", queuedAndIncompleteUploadFiles.Length));


            // The context's date is used only when it is set and the user setting is still
            // MinValue. For example, a stored context date with a MinValue setting gives the
            // context date. Once the setting holds a value, that value wins, even if the context
            // date is later.
            var latestUploadDateCreated =
                transfersDataContext.LatestEasyUploadDateCreated != DateTimeOffset.MinValue
                && UserSettings.LatestEasyUploadDateCreated == DateTimeOffset.MinValue
                    ? transfersDataContext.LatestEasyUploadDateCreated
                    : UserSettings.LatestEasyUploadDateCreated;

            UserSettings.LatestEasyUploadDateCreated = latestUploadDateCreated;

            Log(string.Format("DoCameraRollInventory: LatestEasyUploadDateCreated is {0}", latestUploadDateCreated));


            IReadOnlyList<StorageFile> cameraRollArray = null;

            // The camera roll listing is run through Task.Run, and the result is assigned inside
            // the lambda.
            await Task.Run(async () => cameraRollArray = await KnownFolders.CameraRoll.GetFilesAsync());

            Log(string.Format("Realizing CameraRoll list from storage."));


            // The date is copied into a local variable, which the filter below captures.
            DateTimeOffset created = latestUploadDateCreated;

            var uploadableFiles = cameraRollArray.Where(file => FileExtensionCompatibility.IsUploadableFileExtension(file));

            // The comparison is strictly greater, so a file created exactly at the latest upload
            // date is not picked up again.
            var filesCreatedAfterLatestUpload =
                uploadableFiles.Where(@file => @file.DateCreated > created);

            var orderedFilesCreatedAfterLatestUpload =
                filesCreatedAfterLatestUpload.OrderBy(@file => @file.DateCreated);

            // The filters above are lazy and run only here. Twice the optimal count is taken
            // because grouping by base name can merge several files into one item. For example,
            // with an optimal count of 10, up to 20 files are read, and if they pair up they yield
            // 10 items.
            var optimizedStorageFolderArray = orderedFilesCreatedAfterLatestUpload
                                                  .Take(OptimalDeviceMediaItemsToProcess * 2)
                                                  .ToArray();

            orderedFilesCreatedAfterLatestUpload = null; // release memory

            filesCreatedAfterLatestUpload = null; // release memory

            uploadableFiles = null; // release memory


            Log(string.Format("Realizing optimized take of uploadable items from storage."));


            var pairs = optimizedStorageFolderArray.Select(storageItem => new StorageItemBaseNamePair(storageItem))
                                                   .ToArray();

            // Files sharing a base name form one group, and each group becomes a single
            // DeviceMediaItem. At most the optimal count of items is kept.
            var groups = pairs.GroupBy(pair => pair.BaseName);

            var deviceMediaItems = groups.Select(DeviceMediaItem.FromStorageItemBaseNamePairGrouping)
                                         .Take(OptimalDeviceMediaItemsToProcess)
                                         .ToArray();


            cameraRollArray = null; // release memory

            // Array slots are nulled so the storage files and pairs are no longer referenced once
            // the device items exist.
            for (var index = 0; index < optimizedStorageFolderArray.Length; index++)
            {
                optimizedStorageFolderArray[index] = null;
            }

            for (var index = 0; index < pairs.Length; index++)
            {
                pairs[index] = null;
            }

            optimizedStorageFolderArray = null; // release memory

            pairs = null; // release memory


            if (ShouldGarbageCollect)
            {
                // A forced, blocking generation-0 collection, run only when ShouldGarbageCollect
                // is set.
                GC.Collect(0, GCCollectionMode.Forced, true);

                Log("GC Collect");
            }


            Log(string.Format("DoCameraRollInventory Gathered {0} Device Media Items to Process", deviceMediaItems.Length));

            for (var itemIndex = 0; itemIndex < deviceMediaItems.Length; itemIndex++)
            {
                // Once processing can no longer continue, the loop breaks and the remaining items
                // are skipped for this run.
                if (CanProcessCameraRollFiles() == false)
                {
                    Log("Process CameraRollFiles Cannot Continue");

                    break;
                }


                var item = deviceMediaItems[itemIndex];

                // Only NullReferenceException is caught. It is logged with the item's base name,
                // file count, type and missing file types, and the loop moves on to the next item.
                // Any other exception leaves the method without saving.
                try
                {
                    await HandleDeviceMediaItem(item, transfersDataContext, queuedAndIncompleteUploadFiles).ConfigureAwait(false);
                }
                catch (NullReferenceException)
                {
                    Log(string.Format("Processing DeviceMediaItem {0} Files {1} NullReferenceException. DeviceMediaItemType {2}: MissingFileTypes: {3}", item.BaseName, item.Files.Count, item.DeviceMediaItemType, string.Join(",", item.GetMissingFileTypes().Select(x => x.ToString()))));
                }


                item = null;

                // Each slot is cleared after it is handled, so processed items are released during
                // the loop.
                deviceMediaItems[itemIndex] = null;
            }


            // Returning here skips the save below, so changes made while handling items in this
            // run are not written.
            if (CanContinueExecution() == false) return;

            if (ShouldGarbageCollect)
            {
                deviceMediaItems = null;

                GC.Collect();

                Log("GC Collect");
            }


            var submitted = false;

            // A context is acquired again to write the results. Its upload list is replaced with a
            // copy of the loaded context's items as they stand after handling, and then
            // SubmitChanges is called.
            TransfersDataContext.Using
            (
                DefaultAcquisitionTimeoutMilliseconds,

                context =>
                {
                    context.UploadItems.Clear();

                    context.UploadItems = new List<UploadItem>(transfersDataContext.UploadItems);

                    submitted = context.SubmitChanges();
                },

                string.Format("{0}TransferAgent.DoCameraRollInventory Save", AgentType)
            );

            // submitted stays false if the callback did not run or SubmitChanges returned false.
            if (submitted)
            {
                Log(string.Format("DoCameraRollInventory: SubmitChanges and Set LatestEasyUploadDateCreated to {0}", latestUploadDateCreated));
            }
            else
            {
                Log("DoCameraRollInventory: Could not SubmitChanges to TransfersDataContext");
            }
        }
    }
}
