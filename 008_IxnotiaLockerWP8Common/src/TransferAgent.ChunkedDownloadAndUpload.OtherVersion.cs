/*
 * Runs one chunked download and one chunked upload for the transfer agent. Each step of an item's
 * state is saved through TransfersDataContext, and the database row is cloned back onto the
 * in-memory item so the two stay in step. DownloadItem streams into an isolated-storage temp file;
 * when progress reports the full size, it copies that file into a Pictures library album, records
 * the completed path and deletes the temp file. _ExecuteUpload reopens the picked StorageFile,
 * looks up the server file meta, feeds file ranges to a chunked uploader, and then handles
 * success, token-replay 409 conflicts or errors. Both call ReleaseOwnership then HandleCompletion
 * when completed, and return true on every normally finishing path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Data;
using Org.OpenAPILocker.Model;
using LockerApiStatics = Ixnotia.Locker.Api.Statics;
using LockerApiContentResult = Org.OpenAPILocker.Model.ContentResult;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        /// <summary>
        /// Returns true on every path that finishes normally, including when the temp file cannot
        /// be prepared, so the return value does not signal success. The outcome is carried by the
        /// item's stored state and the handler calls. The local completed flag, set inside the
        /// progress callback, decides whether ownership is released and completion handled at the
        /// end.
        /// </summary>
        async Task<bool> DownloadItem(DownloadItem item)
        {
            // Taken once from the shared execution source, so cancelling that source stops the
            // chunked download started below.
            var cancellationToken = ExecutionCancellationTokenSource.Token;
            string fileName = GetDownloadItemTempFilePath(item);
            // When the temp file cannot be ensured, nothing else runs and the item is left as it
            // was.
            if (!EnsureDownloadTempFile(item, fileName)) return true;

            ulong size = item.Total; // capture in case of a network interruption
            bool completed = false;
            // The temp file's length as measured at completion; it is passed to the mismatch
            // handler so it sees the actual byte count rather than the expected Total.
            ulong lastRecordedTempSize = 0;

            var writer = new ChunkWriterAppending((textOut) => Log(textOut)); // (re)start the writer from the beginning each time
            // Receives the bytes written so far. RecordProgress runs first so the item's stored
            // progress is current before completion is judged against size.
            var progressDelegate = new Ixnotia.Locker.Api.Data.ChunkedDownload.ProgressDelegate(
                (totalSoFar, contentLength, sizes) =>
                {
                    RecordProgress(item, totalSoFar, contentLength, true);
                    completed = totalSoFar >= size; // {older type of size update}
                    // The copy runs on a pool task, but Wait blocks the callback until the copy,
                    // check and delete have ended. As a result, when Execute returns, completed
                    // already reflects the copy's outcome.
                    if (completed) Task.Run(async () =>
                    {
                        bool sizeMismatch = false;
                        // Stays empty unless the copy finishes, which is how the later branch
                        // tells a finished copy from a mismatch.
                        string completedFilePath = string.Empty;
                        using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                        using (var fs = isf.OpenFile(fileName, System.IO.FileMode.Open, FileAccess.Read))
                        {
                            fs.Position = 0;
                            // The on-disk length is read instead of trusting the progress counter,
                            // which catches a temp file of the wrong size; for example, Total
                            // 5,000,000 with a 4,999,000-byte file counts as a mismatch.
                            lastRecordedTempSize = (ulong)fs.Length;
                            if (lastRecordedTempSize != size)
                            {
                                sizeMismatch = true;
                            }
                            else
                            {
                                // OpenIfExists reuses the album folder across downloads, while
                                // GenerateUniqueName below keeps a picture that already has the
                                // same name from being overwritten.
                                var downloadFolder = await Windows.Storage.KnownFolders.PicturesLibrary.CreateFolderAsync(DownloadAlbumName, Windows.Storage.CreationCollisionOption.OpenIfExists);
                                var fileAttachmentName = item.GetName();
                                var completedFile = await downloadFolder.CreateFileAsync(fileAttachmentName, Windows.Storage.CreationCollisionOption.GenerateUniqueName);

                                Log(string.Format("DownloadItem Copying TempFile {0} Transferred {1} Total {2} TempFile {3} CompletedFile: {4}", item.GetName(), item.Transferred, item.Total, fileName, completedFile.Name));

                                using (var completedFileStream = await completedFile.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite))
                                {
                                    using (var completedFileStreamOut = completedFileStream.GetOutputStreamAt(0))
                                    {
                                        // Copies in fixed-size pieces through one reused buffer,
                                        // so memory use stays bounded whatever the file size.
                                        var buffer = new byte[OptimalDownloadTempToStorageBufferSize];
                                        Windows.Storage.Streams.IBuffer iBuffer = System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.AsBuffer(buffer);
                                        var remainingLength = fs.Length;

                                        using (var fsIn = System.IO.WindowsRuntimeStreamExtensions.AsInputStream(fs))
                                        {
                                            var bufferSizeIntSinceLastFlush = 0;
                                            while (remainingLength > 0L)
                                            {
                                                // The read length is the smaller of the buffer size
                                                // and what remains, so the final read asks only for
                                                // the tail bytes.
                                                await fsIn.ReadAsync(iBuffer, (uint)Math.Min(buffer.Length, remainingLength), Windows.Storage.Streams.InputStreamOptions.ReadAhead);
                                                await completedFileStreamOut.WriteAsync(iBuffer);
                                                // On the tail pass, subtracting a whole buffer
                                                // drives the count to zero or below, which ends the
                                                // loop.
                                                remainingLength -= buffer.Length;
                                                // Flushes in batches: with a 64 KB buffer and a 1 MB
                                                // trigger, the output is flushed after every 16
                                                // pieces and the counter reset. The counter adds the
                                                // full buffer size even for a short tail read.
                                                bufferSizeIntSinceLastFlush += OptimalDownloadTempToStorageBufferSize;
                                                if (bufferSizeIntSinceLastFlush >= OptimalDownloadTempToStorageFlushTriggerSize)
                                                {
                                                    await completedFileStreamOut.FlushAsync();
                                                    Log("DownloadItem Copying Flush Triggered");
                                                    bufferSizeIntSinceLastFlush = 0;
                                                }
                                            }
                                        }

                                        // Pushes any bytes written since the last batched flush
                                        // before the streams are disposed.
                                        await completedFileStreamOut.FlushAsync();
                                        Log("DownloadItem Copying Final Flush Triggered");
                                        buffer = null;
                                    }
                                }

                                completedFilePath = completedFile.Path;
                                if (ShouldGarbageCollect) GC.Collect();
                            }
                        }

                        // On a mismatch, completed is cleared so the end of DownloadItem neither
                        // releases ownership nor handles completion; the mismatch handler receives
                        // the measured length.
                        if (sizeMismatch)
                        {
                            completed = false;
                            HandleDownloadItemFileSizeMismatch(item, lastRecordedTempSize);
                        }
                        else if (!string.IsNullOrEmpty(completedFilePath))
                        {
                            var acquisitionTimeout = AcquisitionTimeoutMilliseconds;
                            // The row is found again by DownloadUri in a fresh context and the
                            // completed path is written to it; the in-memory item is not updated
                            // here.
                            TransfersDataContext.Using(acquisitionTimeout, (context) =>
                            {
                                DownloadItem realItem = context.DownloadItems.First(x => x.DownloadUri == item.DownloadUri);
                                realItem.CompletedFilePath = completedFilePath;
                                context.SubmitChanges();
                            }, string.Format("{0}TransferAgent.DownloadItem-CompletedFile-Path", AgentType));
                            Log(string.Format("DownloadItem Copied TempFile {0} Transferred {1} Total {2} TempFile {3} CompletedFile: {4}", item.GetName(), item.Transferred, item.Total, fileName, completedFilePath));
                        }

                        // Runs after both the copied and the mismatched cases, so no temp file is
                        // left behind in either.
                        DeleteDownloadTempFile(item, fileName);
                    }).Wait();
                });

            // Runs when a chunk transfer ends in error. If the downloader will retry,
            // Api.Statics.Interrupt is called with the error; otherwise the error is logged with
            // its stack and handed to HandleDownloadItemError wrapped in an Api.Error.
            var completedDelegate = new Ixnotia.Locker.Api.Data.ChunkedTransferCompletedDelegate((isRetryable, attemptingRetry, error) =>
            {
                if (attemptingRetry)
                {
                    Log(string.Format("DownloadItem CHUNK TransferComplete Interrupting..."));
                    Api.Statics.Interrupt(error);
                }
                else
                {
                    string detail = string.Format("DownloadItem CHUNK TransferComplete Error {0}", error.Message);
                    Log(detail);
                    Log(error.StackTrace);
                    HandleDownloadItemError(item, new Api.Error(detail, error));
                }
            });

            // The progress and completion delegates run during Execute, and the copy inside the
            // progress delegate is waited on. So by the time Succeeded is read, any completion
            // copy has already finished.
            using (var dto = new ChunkedDownload(item.ContentId, item.DownloadUri, writer, item.Total, item.Transferred, DownloadTotalChunkBytes, Session))
            {
                await dto.Execute(cancellationToken, progressDelegate, completedDelegate).ConfigureAwait(false);
                // Comparing with true makes a null Succeeded count as not succeeded. If the
                // request finished on a URI other than the stored one (compared
                // case-insensitively), the item's DownloadUri is updated to it.
                if (dto.Succeeded == true)
                {
                    var completedRequestUri = dto.GetRequestUri().AbsoluteUri;
                    if (!item.DownloadUri.Equals(completedRequestUri, StringComparison.OrdinalIgnoreCase))
                        UpdateDownloadItemUri(item, completedRequestUri);
                }
                else if (dto.Error != null)
                {
                    HandleDownloadItemError(item, dto.Error);
                }
            }

            // True only when the progress callback saw the full size and the copy found no
            // mismatch. Ownership is released before HandleCompletion runs.
            if (completed)
            {
                ReleaseOwnership(item);
                HandleCompletion(item);
            }

            if (ShouldGarbageCollect) GC.Collect();
            return true;
        }

        /// <summary>
        /// Uploads one item and returns true whenever it finishes normally; failures are stored on
        /// the item instead of being returned. overrideCompleted seeds the completed flag, so if no
        /// progress report arrives, a run that does not ask for a replay still reaches the
        /// completion calls.
        /// </summary>
        async Task<bool> _ExecuteUpload(UploadItem item, CancellationToken cancellationToken, bool overrideCompleted = false)
        {
            try
            {
                Windows.Storage.StorageFile file = null;
                // Starts as the stored Total and is replaced by the picked file's actual size when
                // a storage token exists. Both the range reader and the progress check use this
                // value.
                ulong size = item.Total;

                // First: See if we're able to read from the file pick
                if (item.HasStorageFileToken)
                {
                    // The FutureAccessList token reopens a previously picked file. If the file is
                    // missing, the queued row is removed and marked cancelled with FileNotFound,
                    // and the upload ends.
                    var futureAccessList = Windows.Storage.AccessCache.StorageApplicationPermissions.FutureAccessList;
                    Windows.Storage.StorageFile pickedFile;
                    try
                    {
                        pickedFile = await futureAccessList.GetFileAsync(item.StorageFileToken);
                    }
                    catch (FileNotFoundException)
                    {
                        TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                        {
                            var attachedFromDb = (item.GetAttached(context) as UploadItem);
                            context.UploadItems.Remove(attachedFromDb);
                            attachedFromDb.Cancelled = true;
                            attachedFromDb.Error = TransferAgentErrorStates.FileNotFound.ToString();
                            context.SubmitChanges();
                            attachedFromDb.CloneTo(item);
                        }, "TransferAgent_ExecuteUpload_FileNotFound");
                        return true;
                    }
                    // The file's current size replaces Total in the database and on the item, so
                    // later progress is compared against the file as it is now.
                    size = ((ulong)(await pickedFile.GetBasicPropertiesAsync()).Size);
                    TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                    {
                        var attachedFromDb = (item.GetAttached(context) as UploadItem);
                        attachedFromDb.Total = size;
                        context.SubmitChanges();
                        attachedFromDb.CloneTo(item);
                    }, "TransferAgent_ExecuteUpload_Total");
                    file = pickedFile;
                    // Decides whether the queued item is restarted with the picked file or
                    // removed. The result is submitted and cloned back before the Cancelled check
                    // below.
                    TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, async (context) =>
                    {
                        var attachedFromDb = (item.GetAttached(context) as UploadItem);

                        if (item.IsUserRequest)
                        {
                            /* this is a manual upload, the user picked a file this time around,
                             * so the queued upload is restarted with the picked file.
                             */
                            Log(string.Format("UploadItem: DateCreated Mismatch File {0}. Restarting Manual Upload...", file.Name));
                            RestartQueuedUploadWithStorageFile(attachedFromDb, file.DateCreated, size);
                        }
                        else
                        {
                            /* 1) If the file was created no later than the latest known
                             * easy upload, the easy upload is restarted.
                             * 2) Otherwise the queued easy upload is removed.
                             */
                            if (UserSettings.LatestEasyUploadDateCreated > DateTimeOffset.MinValue && file.DateCreated <= UserSettings.LatestEasyUploadDateCreated)
                            {
                                // For example, with LatestEasyUploadDateCreated at 10:00, a file
                                // created at 09:30 is restarted. A file created at 10:30, or any
                                // file while the setting is still MinValue, takes the removal
                                // branch.
                                Log(string.Format("UploadItem: DateCreated Mismatch File {0} DateCreated {1}. Restarting Easy Upload prior to LatestEasyUploadDateCreated...", file.Name, file.DateCreated));
                                RestartQueuedUploadWithStorageFile(attachedFromDb, file.DateCreated, size);
                            }
                            else
                            {
                                Log(string.Format("UploadItem: DateCreated Mismatch File {0} DateCreated {1}. Removing Easy Upload ahead of LatestEasyUploadDateCreated...", file.Name, file.DateCreated));
                                RemoveQueuedUploadItem(attachedFromDb, context);
                            }
                        }

                        context.SubmitChanges();
                        attachedFromDb.CloneTo(item);
                    }, "TransferAgent.UploadItem");

                    // Stops when the steps above left the item cancelled, so a removed item is not
                    // uploaded.
                    if (item.Cancelled) return true;
                }

                // Second: Execute the upload in the more complex way...
                {
                    // The lookup token is resolved to the server's FileMetaId, which the uploader
                    // later reads through the getter passed below.
                    var lookupToken = item.FileMetaLookupToken;
                    var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication();
                    var response = await Web.UploadsService.Instance.Lookup(lookupToken);
                    var error = response.ErrorWhenDetermined();
                    // Throwing leaves through the catch blocks at the end of the method: an
                    // Api.Error is swallowed there, while any other exception removes and cancels
                    // the item.
                    if (error != null) throw error;
                    var inChunksFileMetaId = response.Data.FileMetaId;

                    // The FileMetaId is saved and cloned onto the item before the upload starts,
                    // so the getter given to the uploader returns it.
                    using (var context2 = TransfersDataContext.Acquire(AcquisitionTimeoutMilliseconds, "TransferAgent_ExecuteUpload_Server_FileMetaId"))
                    {
                        var attachedFromDb = (item.GetAttached(context2) as UploadItem);
                        attachedFromDb.UploadServerFileMetaId = inChunksFileMetaId;
                        context2.SubmitChanges();
                        attachedFromDb.CloneTo(item);
                    }

                    /* capture in case of a network interruption */
                    bool completed = overrideCompleted; 
                    // The uploader receives a getter for the file meta id, a callback that saves
                    // each new upload token, the Total and Transferred counts, a range reader over
                    // the picked file, and ChunkBufferSize.
                    var final = new ChunkedUploadUFUM(
                        () => item.UploadServerFileMetaId,
                        (newUploadToken) =>
                        {
                            using (var context3 = TransfersDataContext.Acquire(AcquisitionTimeoutMilliseconds, "TransferAgent_ExecuteUpload_UploadToken"))
                            {
                                var attachedFromDb = (item.GetAttached(context3) as UploadItem);
                                attachedFromDb.UcmToken = newUploadToken;
                                context3.SubmitChanges();
                                attachedFromDb.CloneTo(item);
                            }
                        },
                        item.Total,
                        item.Transferred,
                        async (start, length, stream, thisCancellationToken) =>
                        {
                            // Each range reopens the file and seeks to its start, so no file
                            // handle is held between ranges.
                            var transferredForRange = 0u;
                            // For the low memory situation, we will:
                            // 1) Open the file before we generate or attempt to send the buffer
                            // 2) Dispose of the file when we're done
                            using (var fileStream = await file.OpenReadAsync())
                            {
                                fileStream.Seek(start);
                                var unsent = length;
                                var readFull = true;
                                var unsentOriginalChunkSize = 0u;
                                var lastReadTransferCount = 0u;
                                while (unsent > 0 && readFull)
                                {
                                    thisCancellationToken.ThrowIfCancellationRequested();
                                    // Each read is capped by ChunkBufferSize and by the bytes left
                                    // in the file from the current position. With size 100,000,
                                    // ChunkBufferSize 4,096, start 98,000 and length 2,000, one
                                    // read of 2,000 bytes empties the range and 2,000 is returned.
                                    unsentOriginalChunkSize = (uint)Math.Min(size - (start + transferredForRange), (ulong)ChunkBufferSize);
                                    // ChunkReaderBuffer is shared and overwritten by every read,
                                    // so its bytes must be written to the stream, awaited here,
                                    // before the next read.
                                    var buffer = await fileStream.ReadAsync(System.Runtime.InteropServices.WindowsRuntime.WindowsRuntimeBufferExtensions.AsBuffer(ChunkReaderBuffer), unsentOriginalChunkSize, Windows.Storage.Streams.InputStreamOptions.None); 
                                    lastReadTransferCount = buffer.Length;
                                    // A read shorter than requested ends the loop once its bytes
                                    // are written, and only the bytes actually read are counted.
                                    readFull = lastReadTransferCount == unsentOriginalChunkSize;
                                    await stream.WriteAsync(ChunkReaderBuffer, 0, (int)lastReadTransferCount, thisCancellationToken);

                                    unsent -= lastReadTransferCount;
                                    transferredForRange += lastReadTransferCount;
                                }
                            }
                            // The byte count actually delivered for this range, which can be less
                            // than length after a short read.
                            return transferredForRange;
                        },
                        ChunkBufferSize);

                    // completed is recomputed from the running total on every report, so a later
                    // report can still change it.
                    var progressDelegate = new Ixnotia.Locker.Api.Data.ChunkedUploadUFUM.ProgressDelegate(
                        (bytesSent, bytesTransferredTotal) =>
                        {
                            RecordProgress(item, bytesTransferredTotal, bytesSent, true);
                            completed = bytesTransferredTotal >= size;
                            UpdateUploadProgress(item);
                        });

                    // A retrying failure calls Interrupt with the error. A final failure is logged
                    // and only marks the item ExecutionFailed; the error itself is handled after
                    // Execute through dto.Error.
                    var completedDelegate = new Ixnotia.Locker.Api.Data.ChunkedTransferCompletedDelegate((isRetryable, attemptingRetry, error) =>
                    {
                        if (attemptingRetry)
                        {
                            Log(string.Format("UploadItem CHUNK TransferComplete Interrupting..."));
                            Api.Statics.Interrupt(error);
                        }
                        else
                        {
                            string detail = string.Format("UploadItem CHUNK TransferComplete Error {0}", error.Message);
                            Log(detail);
                            Log(error.StackTrace);
                            item.ExecutionFailed = true;
                        }
                    });

                    bool repeat = false;
                    using (var dto = new ChunkedUploadUFUMDTO(final, AddressForConnection, Token, Session))
                    {
                        await dto.Execute(cancellationToken, progressDelegate, completedDelegate).ConfigureAwait(false);
                        var data = dto.GetData();
                        // On success, if the item has no ContentId yet, the server's member id and
                        // file meta id are used to wait for the matching content list entry, and
                        // that entry's id is stored on the item.
                        if (dto.Succeeded == true && data != null)
                        {
                            /* take the FileMeta and the MemberId and match ourselves up with a full content list... */
                            if (item.ContentId == null)
                            {
                                var contentList = await WaitForContentList(file.Name, data.MemberId, data.FileMeta.Id);
                                long? contentId = contentList.Id;
                                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                                {
                                    var attachedFromDb = item.GetAttached(context);
                                    attachedFromDb.ContentId = contentId;
                                    context.SubmitChanges();
                                    attachedFromDb.CloneTo(item);
                                }, "TransferAgent.UploadItem ContentId");
                            }

                            string notes = "TransferAgent.UploadItem: " + item.FileMetaLookupToken;
                            using (var c = TransfersDataContext.Acquire(AcquisitionTimeoutMilliseconds, notes))
                            {
                                // Records the returned data against the item's lookup token, using
                                // the same acquired context.
                                await item.CreateFileMetaLookupCurrent(data, c).ConfigureAwait(false);
                            }
                        }
                        else if (dto.Error != null)
                        {
                            Api.Error grepError = dto.Error;
                            Api.HttpError httpError = grepError as Api.HttpError;
                            // repeat is still false here, so this tests only for an HTTP 409. The
                            // nested checks then narrow it to the out_sync or token_invalid keys,
                            // and then to a 409 confirm response that carries a detail.
                            if (repeat == false && httpError != null && httpError.Code == 409)
                            {
                                Api.Error specific;
                                if (httpError.GetErrorProperty("ErrorKey", out specific))
                                {
                                    if (specific.Message.Equals("item.out_sync", StringComparison.OrdinalIgnoreCase) ||
                                        specific.Message.Equals("upload.token_invalid", StringComparison.OrdinalIgnoreCase))
                                    {
                                        // Server gave us a 409 (and we KNOW it's a 409)
                                        var tolerant = false;
                                        // specific must be an HttpError to reach its Summary;
                                        // otherwise tolerant stays false and nothing below runs.
                                        Api.HttpError specificHttpError = specific as Api.HttpError;
                                        if (specificHttpError != null && specificHttpError.Summary != null)
                                        {
                                            Api.UpFileConfirming confirmData = specificHttpError.Summary.Response as Api.UpFileConfirming;
                                            if (confirmData != null && confirmData.Code == 409)
                                            {
                                                Api.UpFileConfirmingDetail detail;
                                                if (confirmData.GetProperty(Api.UpFileConfirmingDetail.PropertyStringDetail, out detail))
                                                {
                                                    string token;
                                                    int sentDespiteError, lastRetryLocation;
                                                    // A token failure carries a replacement token. It is
                                                    // stored as UcmToken, repeat is set and Interrupt is
                                                    // called, so no error is recorded and completion is
                                                    // not handled.
                                                    if (detail.IsTokenFailure(out token, out sentDespiteError, out lastRetryLocation))
                                                    {
                                                        var newUploadToken = token;
                                                        TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                                                        {
                                                            var attachedFromDb = (item.GetAttached(context) as UploadItem);
                                                            attachedFromDb.UcmToken = newUploadToken;
                                                            context.SubmitChanges();
                                                            attachedFromDb.CloneTo(item);
                                                        }, "TransferAgent.UploadItem Invalid UploadToken");
                                                        // We're going to completely cut this thing off and replay now... using the new token...
                                                        repeat = true;
                                                        Api.Statics.Interrupt(grepError);

                                                        tolerant = true;
                                                    }

                                                    // When no replacement token was found and the
                                                    // friendly message is item.out_sync, the content
                                                    // list is refetched so the stored Error can name the
                                                    // changed item.
                                                    if (!tolerant)
                                                    {
                                                        // the user changed or moved the item while the original upload was still on-going.
                                                        if (httpError.FriendlyUserMessage.Equals("item.out_sync", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            string errorDetail;
                                                            using (var context3 = TransfersDataContext.Acquire(AcquisitionTimeoutMilliseconds, "TransferAgent.UploadItem out_sync"))
                                                            {
                                                                await Web.ContentItemsService.Instance.RefetchContentList(context3);
                                                                var contentList = ContentsDb.Instance.FindContentByFileMetaId(context3, data.FileMeta.Id, true);
                                                                errorDetail =
                                                                    "Content Library item changed." +
                                                                    " Could not send: " + item.RemoteDestinationPath +
                                                                    " ContentId: " + contentList.Id + 
                                                                    " FileMeta ID: " + data.FileMeta.Id + 
                                                                    " MemberId: " + data.MemberId;
                                                                Log(string.Format("UploadItem {0}", errorDetail));
                                                            }
                                                            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                                                            {
                                                                var attachedFromDb = item.GetAttached(context);
                                                                attachedFromDb.Error = errorDetail;
                                                                context.SubmitChanges();
                                                                attachedFromDb.CloneTo(item);
                                                            }, "TransferAgent.UploadItem out_sync Error");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Any failure not resolved by a token replay stores the HTTP code as a
                            // string and the FileInsertResult message if the response has one,
                            // then goes to HandleUploadItemError.
                            if (repeat == false)
                            {
                                string code = httpError != null ? string.Format("{0}", httpError.Code) : null;
                                string message = null;
                                if (httpError != null && httpError.Summary != null)
                                {
                                    var insertResult = httpError.Summary.Response as FileInsertResult;
                                    if (insertResult != null)
                                    {
                                       message = insertResult.Message;
                                    }
                                }

                                using (var context2 = TransfersDataContext.Acquire(AcquisitionTimeoutMilliseconds, "TransferAgent.UploadItem FileMetaLookupToken"))
                                {
                                    var attachedFromDb = (item.GetAttached(context2) as UploadItem);
                                    if (httpError != null) attachedFromDb.ErrorDetailHttpResponseCode = httpError.Code;
                                    attachedFromDb.ErrorDetailCode = code;
                                    attachedFromDb.ErrorDetailMessage = message;
                                    context2.SubmitChanges();
                                    attachedFromDb.CloneTo(item);
                                }

                                HandleUploadItemError(item, grepError);
                            }
                        }
                    }

                    // A replay clears completed so ownership is kept. Otherwise a completed upload
                    // releases ownership first and then runs HandleCompletion.
                    if (repeat)
                    {
                        completed = false;
                    }
                    else
                    {
                        if (completed)
                        {
                            ReleaseOwnership(item);
                            HandleCompletion(item);
                            if (ShouldGarbageCollect) GC.Collect();
                            return true;
                        }
                    }
                }

                if (ShouldGarbageCollect) GC.Collect();
                return true;
            }
            catch (Api.Error)
            {
                // The error was already handled.
            }
            catch (Exception exception)
            {
                // Any other exception removes the queued row, marks it cancelled with
                // FileNotFound, and logs the message and core exception details.
                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, (context) =>
                {
                    var attachedFromDb = (item.GetAttached(context) as UploadItem);
                    context.UploadItems.Remove(attachedFromDb);
                    attachedFromDb.Error = TransferAgentErrorStates.FileNotFound.ToString();
                    attachedFromDb.Cancelled = true;
                    context.SubmitChanges();
                    attachedFromDb.CloneTo(item);
                }, "TransferAgent_ExecuteUpload_Exception");

                string detail = string.Format("UploadItem Exception {0} Info {1}", exception.Message, GetExceptionCoreInformation(exception));
                Log(detail);
                Log(exception.StackTrace);
            }

            if (ShouldGarbageCollect) GC.Collect();
            return true;
        }
    }
}
