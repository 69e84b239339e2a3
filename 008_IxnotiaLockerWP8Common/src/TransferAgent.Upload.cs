/*
 * Uploads one queued item in chunks and then does the bookkeeping for it and its share batch.
 * UploadItem finds the device file, settles the byte size, initializes the upload, and drives
 * ChunkedUpload. It passes a reader that pulls bytes from the file and a progress callback that
 * calls DequeueAfterSuccess once the reported total matches that size. Each change to the stored
 * item goes through TransfersDataContext.Using with AcquisitionTimeoutMilliseconds: it edits the
 * attached row, submits it, and clones it back into the in-memory item so both agree.
 * HandleCompletion advances the easy-upload date mark, runs email or social sharing once a batch
 * is complete, and reports the batch with the sharing result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Data;
using Ixnotia.Locker.Api.Sharing;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        /// <summary>
        /// Returns false only when the chunked upload threw an access or file-not-found error and
        /// the item went through DequeueAfterSuccess with true. Every other path returns true: a
        /// missing file before start, a failed init, refused processing, or a failed upload.
        /// </summary>
        private async Task<bool> UploadItem(UploadItem item)
        {
            Action<TransfersDataContext> onAcquisitionTimeout = null;
            Action<TransfersDataContext> onSizeUpdate = null;
            Action<TransfersDataContext> onOutOfDate = null;
            Action<TransfersDataContext> onRemoveDeletedFile = null;

            // The one token is shared by InitUpload, ChunkedUpload.Execute and the chunk reader.
            var cancellationToken = ExecutionCancellationTokenSource.Token;

            StorageFile file = await item.GetStorageFile().ConfigureAwait(false);
            // A null file means the source can't be reached, so the FileNotFound error is stored
            // on the item instead of uploading.
            if (file == null)
            {
                var timeout = AcquisitionTimeoutMilliseconds;
                if (onAcquisitionTimeout == null) onAcquisitionTimeout = (context) => { item.Error = TransferAgentErrorStates.FileNotFound.ToString(); Persist(item, context); };
                TransfersDataContext.Using(timeout, onAcquisitionTimeout, String.Format("{0}TransferAgent.UploadItem-FileNotFound", AgentType));

                this.Log(String.Format("UploadItem: FileNotFound {0}", item.GetName()));

                return true;
            }

            // set the length
            ulong size = item.Total;
            // A zero Total means no size was recorded yet, so the file's current size is read and
            // persisted; later runs then skip this read.
            if (size == 0)
            {
                var properties = await file.GetBasicPropertiesAsync();

                size = properties.Size;

                var timeout = AcquisitionTimeoutMilliseconds;
                // The attached copy is the row tracked by the context. SubmitChanges writes it,
                // and CloneTo copies it back over item so the local object carries the new Total
                // too.
                if (onSizeUpdate == null) onSizeUpdate = (context) => { var attached = item.GetAttached(context) as UploadItem; attached.Total = size; context.SubmitChanges(); attached.CloneTo(item); };
                TransfersDataContext.Using(timeout, onSizeUpdate, String.Format("{0}TransferAgent.UploadItem-Total", AgentType));
            }

            // refresh the length because the file has been modified
            if (!this.DoesQueuedUploadDateCreatedMatchDeviceMediaItemFile(item, file))
            {
                // When the stored creation date no longer matches the device file, the size is
                // read again even if Total was already set, replacing a stale length.
                var properties = await file.GetBasicPropertiesAsync();
                size = properties.Size;

                var timeout = AcquisitionTimeoutMilliseconds;
                if (onOutOfDate == null) onOutOfDate = (context) => { var attached = item.GetAttached(context) as UploadItem; attached.Total = size; context.SubmitChanges(); attached.CloneTo(item); };
                TransfersDataContext.Using(timeout, onOutOfDate, String.Format("{0}TransferAgent.UploadItem-OutOfDate", AgentType));
            }

            // A failure here is only logged; the method still returns true.
            var initialized = await this.InitUpload(item, cancellationToken).ConfigureAwait(false);
            if (!initialized)
            {
                this.Log(String.Format("UploadItem: InitUpload Failed {0}", item.GetName()));
                return true;
            }

            // Checked once before any bytes are sent; the reader repeats the check for each chunk.
            if (!this.CanContinueProcessing(item, TransferAgentProcessingActions.TransferFile))
            {
                this.Log(String.Format("UploadItem: CanContinueProcessing FALSE {0}", item.GetName()));
                return true;
            }

            bool completed = false;
            // completed is written inside this callback and read after the using block, so it
            // holds the result from the last report where total equalled size.
            ChunkedUpload.ProgressDelegate onProgress = (done, total) =>
            {
                this.OnUploadProgress(item, done, total);

                this.Log(String.Format("ChunkedUpload Progress File {0} CompletedBytes {1} TotalBytes {2}", item.GetName(), done, total));
                // With size 5,000,000, every report whose total is 5,000,000 calls
                // DequeueAfterSuccess(item, false) and keeps its result.
                if (total == size) completed = this.DequeueAfterSuccess(item, false);
            };

            // ChunkedUpload calls this reader for each chunk, passing an offset, a length, a
            // target stream and the token.
            ChunkReader reader = (offset, length, stream, token) =>
            {
                if (!this.CanContinueProcessing(item, TransferAgentProcessingActions.TransferFile))
                {
                    // Reporting zero bytes read stops the transfer mid-upload without throwing.
                    return Task.FromResult(0u);
                }

                // size - offset is the number of bytes left; with size 10,000 and offset 8,192
                // that is 1,808, passed alongside the requested length.
                return file.ReadUploadChunk(offset, length, size - offset, stream, token);
            };

            // The stored UcmToken, UcmId and Transferred count go in with UploadTotalChunkBytes
            // and the session; leaving the block disposes the operation, even on the early return
            // below.
            using (ChunkedUpload operation = new ChunkedUpload(item.UcmToken, item.UcmId, reader, size, item.Transferred, this.UploadTotalChunkBytes, this.Session))
            {
                bool removeDeletedFile = false;
                try
                {
                    operation.LogMessageDelegate = this.Log;
                    // Only the three exception types below are caught; any other exception leaves
                    // this method.
                    await operation.Execute(cancellationToken, onProgress);
                }
                catch (UnauthorizedAccessException)
                {
                    this.Log(String.Format("ChunkedUpload UnauthorizedAccessException File {0}", item.GetName()));

                    // this appears to be caused by the app losing permission to the media collection
                    // because the user possibly locked their phone which revokes access to media content
                    removeDeletedFile = true;
                    // The operation is released right away, before the optional collection.
                    operation.Dispose();

                    if (this.ShouldGarbageCollect) GC.Collect();
                }
                catch (FileNotFoundException)
                {
                    this.Log(String.Format("ChunkedUpload FileNotFoundException File {0}", item.GetName()));

                    removeDeletedFile = true;
                    operation.Dispose();

                    if (this.ShouldGarbageCollect) GC.Collect();
                }
                catch (ApiSession.OperationUnknownSuccessOrFailureException)
                {
                    // This exception is logged and not rethrown, so flow continues to the token
                    // and Succeeded checks with whatever state the operation holds.
                    if (operation.ResponseHeaders != null)
                    {
                        var builder = new StringBuilder();
                        foreach (var header in operation.ResponseHeaders)
                        {
                            builder.AppendFormat("{0} : {1}{2}", header.Key, header.Value, Environment.NewLine);
                        }

                        this.Log(String.Format("ChunkedUpload OperationUnknownSuccessOrFailureException ResponseHeaders{0}{1}", Environment.NewLine, builder));
                    }

                    if (operation.ExecuteRequestException != null)
                    {
                        this.Log(String.Format("ChunkedUpload OperationUnknownSuccessOrFailureException ExecuteRequestException Type: {0} Message: {1}", operation.ExecuteRequestException.GetType().Name, operation.ExecuteRequestException.Message));
                    }
                }

                // The removal path calls DequeueAfterSuccess with true inside a data context and
                // then returns false, skipping the token, error and content-id updates.
                if (removeDeletedFile)
                {
                    var timeout = AcquisitionTimeoutMilliseconds;
                    if (onRemoveDeletedFile == null) onRemoveDeletedFile = (context) => { this.DequeueAfterSuccess(item, true, context); };
                    TransfersDataContext.Using(timeout, onRemoveDeletedFile, String.Format("{0}TransferAgent.UploadItem-removeDeletedFile", AgentType));

                    this.Log(String.Format("ChunkedUpload DELETED File {0} CompletedBytes {1} TotalBytes {2}", item.GetName(), operation.CompletedBytes, operation.TotalBytes));
                    return false;
                }

                // set the upload token
                if (operation.UploadToken != item.UcmToken)
                {
                    // Copied to a local so the action captures the token as it is at this point.
                    var newUploadToken = operation.UploadToken;

                    var timeout = AcquisitionTimeoutMilliseconds;
                    Action<TransfersDataContext> action = (context) =>
                    {
                        var attached = item.GetAttached(context) as UploadItem;
                        attached.UcmToken = newUploadToken;
                        context.SubmitChanges();
                        // After CloneTo, item.UcmToken already holds the new token, and that is
                        // what the log line below prints.
                        attached.CloneTo(item);
                    };
                    TransfersDataContext.Using(timeout, action, String.Format("{0}TransferAgent.UploadItem-UploadToken", AgentType));

                    this.Log(String.Format("ChunkedUpload RENEW UploadToken File {0} UploadToken {1} CompletedBytes {2} TotalBytes {3}", item.GetName(), item.UcmToken, operation.CompletedBytes, operation.TotalBytes));
                }

                // A null Succeeded counts as failure, the same as false.
                if (!(operation.Succeeded ?? false))
                {
                    // record the error
                    {
                        // errorDetail stays null when operation.Error is null, so the stored Error
                        // is then set to null.
                        string errorDetail = null;
                        if (operation.Error != null)
                        {
                            errorDetail = GetTransferItemErrorString(operation.Error);
                        }

                        var timeout = AcquisitionTimeoutMilliseconds;
                        Action<TransfersDataContext> onError = (context) =>
                        {
                            var attached = item.GetAttached(context) as UploadItem;
                            attached.Error = errorDetail;
                            context.SubmitChanges();
                            attached.CloneTo(item);
                        };
                        TransfersDataContext.Using(timeout, onError, String.Format("{0}TransferAgent.UploadItem-Error", AgentType));

                        this.Log(String.Format("ChunkedUpload ERROR File {0} CompletedBytes {1} TotalBytes {2} Error: {3}", item.GetName(), operation.CompletedBytes, operation.TotalBytes, errorDetail));
                    }
                }
                else if (operation.ContentId.HasValue && operation.ContentId > 0)
                {
                    // ContentId is stored only on success and only when positive; a null or zero
                    // id leaves the stored value as it was.
                    var newContentId = operation.ContentId;

                    var timeout = AcquisitionTimeoutMilliseconds;
                    Action<TransfersDataContext> action = (context) =>
                    {
                        var attached = item.GetAttached(context) as UploadItem;
                        attached.ContentId = newContentId;
                        context.SubmitChanges();
                        attached.CloneTo(item);
                    };
                    TransfersDataContext.Using(timeout, action, String.Format("{0}TransferAgent.UploadItem-ContentId", AgentType));
                }
            }

            // completed is true only if some progress report matched size and DequeueAfterSuccess
            // returned true; only then is ownership released and the single-argument
            // HandleCompletion called.
            if (completed)
            {
                this.ReleaseOwnership(item);
                this.HandleCompletion(item);
            }

            // Runs on every path that reaches here, whether the upload succeeded or failed.
            if (this.ShouldGarbageCollect) GC.Collect();

            // Returned even after a failed upload, because the failure is already kept in the
            // stored Error.
            return true;
        }

        /// <summary>
        /// Easy-upload date tracking runs on every call, while sharing and the batch notification
        /// need batchIsComplete.
        /// </summary>
        internal async Task HandleCompletion(UploadItem uploadItem, List<UploadItem> batchItems, ShareBatch shareBatch, bool batchIsComplete)
        {
            bool? sharingSuccess = null;

            this.Log(String.Format("HandleCompletion UploadItem File {0} Transferred {1} Total {2} Token {3} batchIsComplete {4}", uploadItem.GetName(), uploadItem.Transferred, uploadItem.Total, uploadItem.UcmToken, batchIsComplete));

            if (uploadItem.IsEasyUpload)
            {
                // LatestEasyUploadDateCreated only moves forward: an older or equal DateCreated
                // leaves it unchanged, and a newer one replaces it.
                if (uploadItem.DateCreated <= UserSettings.LatestEasyUploadDateCreated)
                {
                    this.Log(String.Format("HandleCompletion Easy Upload File {0} DateCreated {1} prior to LatestEasyUploadDateCreated of {2}", uploadItem.GetName(), uploadItem.DateCreated, UserSettings.LatestEasyUploadDateCreated));
                }
                else
                {
                    UserSettings.LatestEasyUploadDateCreated = uploadItem.DateCreated;
                    this.Log(String.Format("HandleCompletion Easy Upload File {0} Incrementing LatestEasyUploadDateCreated to {1}", uploadItem.GetName(), uploadItem.DateCreated));
                }
            }

            // Sharing needs a complete batch, a non-null ShareBatch and a recipient type other
            // than None; any type other than Email takes the social path.
            if (batchIsComplete && shareBatch != null && shareBatch.RecipientType != RecipientType.None)
            {
                if (shareBatch.RecipientType == RecipientType.Email)
                {
                    // EmailTos is split on commas with no trimming, so "x, y" gives "x" and " y".
                    var shareResponse = new ShareViaEmail(shareBatch.EmailFrom, shareBatch.EmailTos.Split(','), shareBatch.Message, shareBatch.AsLink, batchItems);

                    // The run is awaited, so sharingSuccess is set before the notification below.
                    await Task.Run(async () =>
                    {
                        await shareResponse.Execute(false).ConfigureAwait(false);

                        sharingSuccess = shareResponse.Succeeded;
                    });
                }
                else
                {
                    var shareResponse = new ShareViaSocial(shareBatch.UserId, shareBatch.ApplicationIdSNS, shareBatch.Message, shareBatch.AsLink, batchItems);

                    await Task.Run(async () =>
                    {
                        await shareResponse.Execute(false).ConfigureAwait(false);

                        sharingSuccess = shareResponse.Succeeded;
                    });
                }
            }

            if (batchIsComplete)
            {
                // sharingSuccess stays null when no share was attempted, which keeps that case
                // apart from a failed share (false).
                this.NotifyUploadBatchComplete(batchItems, shareBatch, sharingSuccess);
            }
        }
    }
}
