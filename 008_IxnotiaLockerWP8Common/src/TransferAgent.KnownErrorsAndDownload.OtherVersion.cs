// TransferAgent of another version: ResetKnownFailures, IsKnownUploadError, IsKnownDownloadError, TransferItem and DownloadItem with the download temp-file helpers.
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Domain.Content.Content;
using Ixnotia.Locker.Api.Domain.Drives.Drive;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Environment;
using Ixnotia.Locker.Factories;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Services;
using Ixnotia.Locker.WP8.ViewModelInfrastructure.User;
using Ixnotia.Locker.ViewModels.Upload;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TransferQueue = Ixnotia.Locker.WP8.Common.TransfersDataContext;
using Microsoft.Phone.Info;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
		/// <summary>
		/// Clears retryable errors so that items become eligible again, and cancels items whose
		/// errors cannot be recovered. All changes are saved in one SubmitChanges at the end.
		/// </summary>
		void ResetKnownFailures()
		{
			TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
			{
                // Only uploads without a ContentId count as incomplete. Uploads that already have
                // a content id are never reset.
                var errorUploads = context.UploadItems.Where (x => !x.ContentId.HasValue).ToList ();
                var failureErrorUploads = errorUploads.Where(x => !String.IsNullOrEmpty(x.Error)).ToList();
                Log (string.Format ("ResetKnownFailures {0} Failures of {1} Incomplete of {2} Total Uploads", failureErrorUploads.Count, errorUploads.Count, context.UploadItems.Count));
                foreach (var errorUpload in failureErrorUploads)
                {
                    Log (string.Format ("ResetKnownFailures RESETTING Upload File {0} Transferred {1} Total {2} Error: {3} ErrorRetries: {4}", errorUpload.GetName(), errorUpload.Transferred, errorUpload.Total, errorUpload.Error, errorUpload.ErrorRetries));

                    if (!TransferAgent.IsKnownUploadError (errorUpload)) {
                        // An item skipped here keeps its Error, and GetCurrentItems only picks
                        // items whose Error is empty, so the item stays parked.
                        if (errorUpload.ErrorRetries > 5) {
                            Log (string.Format ("ResetKnownFailures MAX ERROR RETRIES Upload File: {0} Transferred {1} Total {2} Error: {3} ErrorRetries: {4}", errorUpload.GetName(), errorUpload.Transferred, errorUpload.Total, errorUpload.Error, errorUpload.ErrorRetries));
                            continue;
                        }
                        Log (string.Format ("ResetKnownFailures RESTARTING Upload File {0} Transferred {1} Total {2} Error: {3} ErrorRetries: {4}", errorUpload.GetName(), errorUpload.Transferred, errorUpload.Total, errorUpload.Error, errorUpload.ErrorRetries));

                        errorUpload.UcmId = null;
                        errorUpload.Transferred = 0;
                    } else {
                        var errorCode = TransferAgent.GetTransferItemErrorCode (errorUpload.Error);
                        if (!String.IsNullOrEmpty (errorCode)) {
                            switch (errorCode.TryParse<PartialUploadErrorCodes>())
                            {
                            case PartialUploadErrorCodes.STATUS_NOT_FOUND:
                            case PartialUploadErrorCodes.UCM_NOT_FOUND:
                            case PartialUploadErrorCodes.NEW_CONTENT_UCM_INVALID:
                                errorUpload.UcmToken = null;
                                break;

                            case PartialUploadErrorCodes.NEW_CONTENT_UCM_TOKEN_INVALID:
                                errorUpload.UcmToken = null;
                                errorUpload.UcmId = null;
                                errorUpload.Transferred = 0;
                                break;

                            case PartialUploadErrorCodes.NEW_CONTENT_NO_PAYLOAD:
                                // The upload is also cleared below, but Cancelled keeps
                                // GetCurrentItems from picking it.
                                errorUpload.Cancelled = true;
                                break;

                            case PartialUploadErrorCodes.NEW_CONTENT_INVALID_PARAMS:
                                // This cancels the increment applied after the switch, so this
                                // code is retried without using up one of the retries.
                                errorUpload.ErrorRetries = errorUpload.ErrorRetries - 1;
                                break;

                            case PartialUploadErrorCodes.NEW_CONTENT_UNAUTHORIZED:
                                break;

                            case PartialUploadErrorCodes.GET_UCM_FOR_CONTENT_NOT_FOUND:
                                errorUpload.UcmId = null;
                                break;

                            case PartialUploadErrorCodes.PATCH_OFFSET_WRONG:
                                errorUpload.UcmId = null;
                                errorUpload.Transferred = 0;
                                break;

                            case PartialUploadErrorCodes.COMMIT_FAILED:
                            case PartialUploadErrorCodes.PATCH_OFFSET_OUT_OF_BOUNDS:
                            case PartialUploadErrorCodes.PATCH_NO_PAYLOAD:
                            case PartialUploadErrorCodes.PATCH_INVALID_PARAMS:
                                break;
                            }
                        }
                    }
                    // Clearing Error is what lets GetCurrentItems pick the item again. UcmToken is
                    // cleared for every reset upload, whatever the switch above did.
                    errorUpload.Error = null;
                    errorUpload.UcmToken = null;
                    errorUpload.LastActivity = null;
                    // Every reset that reaches here uses one retry. Once ErrorRetries passes 5, an
                    // unknown error is no longer cleared, and GetCurrentItems skips the item for
                    // good.
                    errorUpload.ErrorRetries = errorUpload.ErrorRetries + 1;
                    Log (string.Format ("ResetKnownFailures RESET Upload File: {0} Transferred {1} Total {2} Error: {3} ErrorRetries: {4}", errorUpload.GetName(), errorUpload.Transferred, errorUpload.Total, errorUpload.Error, errorUpload.ErrorRetries));
                }

				// Cancelled downloads are left alone, so the cancellations below are final and are
				// not seen again on later passes.
				var downloadErrors = context.DownloadItems.Where(x => (!x.Cancelled && !String.IsNullOrEmpty(x.Error)));
				foreach (var downloadItem in downloadErrors) {                    
                    Log(string.Format("ResetKnownFailures RESETTING DownloadItem: {0} Transferred {1} Total {2} Error : {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));

                    if (!TransferAgent.IsKnownDownloadError(downloadItem)) {
                        Log(string.Format("ResetKnownFailures ERROR UNKNOWN DownloadItem: {0} Transferred {1} Total {2} Error : {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));
                        if (downloadItem.ErrorRetries > 5) {                            
                            Log(string.Format("ResetKnownFailures MAX ERROR RETRIES DownloadItem: {0} Transferred {1} Total {2} Error: {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));
                            continue;
                        }
                    } else {                        
                        // These agent-side states are set by EnsureDownloadTempFile and
                        // HandleDownloadItemFileSizeMismatch. Here they turn into a cancellation,
                        // so neither one is retried.
                        if (downloadItem.Error == TransferAgentErrorStates.DownloadFileSizeMistmatch.ToString()) {
                            downloadItem.Cancelled = true;
                            Log(string.Format("ResetKnownFailures CANCELLED DOWNLOAD_FILE_SIZE_MISTMATCH DownloadItem: {0} Transferred {1} Total {2} Error {3} ErrorRetries: {4} DownloadedPath {5}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries, downloadItem.DownloadedPath));
                        } 
                        else if (downloadItem.Error == TransferAgentErrorStates.DownloadRoomRejected.ToString()) {
                            downloadItem.Cancelled = true;    
                            Log(string.Format("ResetKnownFailures CANCELLED DOWNLOAD_ROOM_REJECTED DownloadItem: {0} Transferred {1} Total {2} Error {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));                                                                                                                                                                                   
                        }
                        else
                        {
                            var errorCode = TransferAgent.GetTransferItemErrorCode(downloadItem.Error);
                            var errorCodeType = errorCode.TryParse(ChunkedDownloadErrorCodeTypes.UNKNOWN);
                            switch (errorCodeType)
                            {
                            case ChunkedDownloadErrorCodeTypes.CONTENT_ID_INVALID:
                            case ChunkedDownloadErrorCodeTypes.UCM_INVALID:
                            case ChunkedDownloadErrorCodeTypes.UCM_OR_UCM_TOKEN_INVALID:
                            case ChunkedDownloadErrorCodeTypes.UCM_TOKEN_INVALID:
                            case ChunkedDownloadErrorCodeTypes.UCM_TOKEN_INVALID_FOR_UCM:
                            case ChunkedDownloadErrorCodeTypes.UNAUTHORIZED:
                            case ChunkedDownloadErrorCodeTypes.GENERIC_SERVER_ERROR:
                            case ChunkedDownloadErrorCodeTypes.UCM_NOT_AVAILABLE:
                                break;

                            case ChunkedDownloadErrorCodeTypes.UNKNOWN:
                                Log(string.Format("ResetKnownFailures ERROR UNKNOWN DownloadItem: {0} Transferred {1} Total {2} Error : {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));                               
                                break;

                            case ChunkedDownloadErrorCodeTypes.CHUNK_RESPONSE_SIZE_INVALID:
                            case ChunkedDownloadErrorCodeTypes.CHUNK_RESPONSE_CONTENT_RANGE_INVALID:
                            case ChunkedDownloadErrorCodeTypes.META_RESPONSE_NOT_FOUND:
                            case ChunkedDownloadErrorCodeTypes.CHUNK_RESPONSE_INVALID:
                            case ChunkedDownloadErrorCodeTypes.DOWNLOAD_COMPLETION_DATA_INVALID:
                            case ChunkedDownloadErrorCodeTypes.CHUNK_RESPONSE_NOT_FOUND:
                            case ChunkedDownloadErrorCodeTypes.CHUNK_RESPONSE_STREAM_CLOSED:
                                downloadItem.Error = null;
                                break;

                            case ChunkedDownloadErrorCodeTypes.UCM_INCOMPLETE:
                            case ChunkedDownloadErrorCodeTypes.CONTENT_AND_UCM_TOKEN_MISMATCH:
                                // Restarting from zero makes EnsureDownloadTempFile recreate or
                                // truncate the temp file on the next attempt.
                                downloadItem.Transferred = 0;
                                Log(string.Format("ResetKnownFailures RESTART DownloadItem: {0} Transferred {1} Total {2} Error {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));
                                break;

                            case ChunkedDownloadErrorCodeTypes.UCM_QUOTA_EXCEEDED:
                            case ChunkedDownloadErrorCodeTypes.RANGE_REQUESTED_NOT_SATISFIABLE:
                            case ChunkedDownloadErrorCodeTypes.CONTENT_NOT_FOUND:
                                downloadItem.Cancelled = true;
                                Log(string.Format("ResetKnownFailures CANCELLED DownloadItem: {0} Transferred {1} Total {2} Error {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));
                                break;

                            case ChunkedDownloadErrorCodeTypes.COMPLETION_CHUNK_CONTENT_SIZE_INVALID:
                            case ChunkedDownloadErrorCodeTypes.COMPLETION_CHUNK_TOKEN_UCM_INVALID:                            
                                downloadItem.Error = null;
                                break;
                            }
                           
                        }
                    }

                    // Cancelled downloads keep their Error and retry count, so the log line below
                    // still shows why they were stopped.
                    if (!downloadItem.Cancelled) {
                        downloadItem.Error = null;
                        downloadItem.LastActivity = null;
                        downloadItem.ErrorRetries = downloadItem.ErrorRetries + 1;
                    }
                    Log(string.Format("ResetKnownFailures RESET DownloadItem: {0} Transferred {1} Total {2} Error {3} ErrorRetries: {4}", downloadItem.DownloadUri, downloadItem.Transferred, downloadItem.Total, downloadItem.Error, downloadItem.ErrorRetries));
				}

				// One save covers every upload and download change made above.
				context.SubmitChanges();
			}, String.Format("{0}TransferAgent.ResetKnownFailures", this.AgentType));
		}

		public static bool IsKnownUploadError(UploadItem item)
		{
			// A null or empty error is never treated as known, so such an upload goes down the
			// unknown-error path in ResetKnownFailures.
			string error = item.Error;
			if (String.IsNullOrEmpty(error)) {
				return false;
			}
			var errorCode = TransferAgent.GetTransferItemErrorCode(error);
			PartialUploadErrorCodes errorUploadCodeType = errorCode.TryParse<PartialUploadErrorCodes>();
			if (errorUploadCodeType != PartialUploadErrorCodes.UNKNOWN) {				
				return true;
			}
			// Agent-side states are stored as the bare enum name with no colon, so they are
			// matched against the whole error string and not against the code part.
			TransferAgentErrorStates errorTransferAgentCodeType;
			if (Enum.TryParse(error, out errorTransferAgentCodeType)) {
				return true;
			}
			return false;
		}

		public static bool IsKnownDownloadError(DownloadItem item)
		{
			string error = item.Error;
			// Unlike the upload check, only null is rejected here. An empty string is then checked
			// against the enums.
			if (error == null) {
				return false;
			}
			var errorCode = TransferAgent.GetTransferItemErrorCode(error);
			ChunkedDownloadErrorCodeTypes errorDownloadCodeType = errorCode.TryParse<ChunkedDownloadErrorCodeTypes>();
			if (errorDownloadCodeType != ChunkedDownloadErrorCodeTypes.UNKNOWN) {
				return true;
			}
			TransferAgentErrorStates errorTransferAgentCodeType;
			if (Enum.TryParse(error, out errorTransferAgentCodeType)) {
				return true;
			}
			return false;
		}
		async Task<bool> TransferItem(TransferItem item)
		{
			// Failures are reset before the loop so that retryable items can be picked in this
			// same run.
			ResetKnownFailures();

			await BackgroundAgentWatcher.TryStart(this.AgentType);

			TransferItem transferItem = null;
			// The queue is read again after each transfer. A failed transfer sets Error or
			// Cancelled, which drops the item out of the selection and lets the loop end.
			while ((transferItem = GetCurrentItem()) != null) {
				if (transferItem is DownloadItem) {
					await DownloadItem(transferItem as DownloadItem);
				} else {
					await UploadItem(transferItem as UploadItem);
				}
			}

			if (item != null) {
				// The result is false only while the given item is partly transferred. For
				// example, 0 of 10 gives true, 4 of 10 gives false, 10 of 10 gives true, and a
				// cancelled item always gives true.
				return item.Cancelled || false == (item.Transferred > 0 && item.Transferred < item.Total);
			}

			return true;
		}

		void DeleteDownloadTempFile(DownloadItem item, string fileName)
		{
			// Deletes the temp file only if it exists, but the deletion is logged either way.
			using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication()) {
				if (isoStore.FileExists(fileName)) {
					isoStore.DeleteFile(fileName);
				}
				Log(String.Format("DownloadItem Deleted TempFile DownloadItem: {0} Transferred {1} Total {2} TempFile {3}", item.GetName(), item.Transferred, item.Total, fileName));
			}
		}

		bool EnsureDownloadTempFile(DownloadItem item, string fileName)
		{
			using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication()) {
				if (!isoStore.DirectoryExists(DownloadTempFolderName)) {
					isoStore.CreateDirectory(DownloadTempFolderName);
				}

				if (isoStore.FileExists(fileName)) {
					ulong tempFileLength = 0;
					using (var isoFileStream = isoStore.OpenFile(fileName, FileMode.Open)) {
						tempFileLength = (ulong)isoFileStream.Length;
					}
					// The temp file is treated as the record of progress. Transferred is brought
					// into line with the file's length before the download continues.
					if (item.Transferred != tempFileLength) {
						// A file longer than the item cannot be resumed, so it is deleted,
						// progress drops to 0, and an empty file is created.
						if (tempFileLength > item.Total) {
							DeleteDownloadTempFile(item, fileName);
							TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
							{
								var attachedDownloadItem = item.GetAttached(context) as DownloadItem;
								attachedDownloadItem.Transferred = 0;
								context.SubmitChanges();
								attachedDownloadItem.CloneTo(item);
							}, String.Format("{0}TransferAgent.EnsureDownloadTempFile.Restart", this.AgentType));
							isoStore.OpenFile(fileName, FileMode.Create).Dispose();
							Log(String.Format("EnsureDownloadTempFile Restart {0} Transferred {1} Total {2} TempFile {3}", item.GetName(), item.Transferred, item.Total, fileName));
						} else {
							// A shorter file is resumed from its real length. For example, a file
							// of 300 bytes with Transferred at 500 resumes at 300.
							TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
							{
								var attachedDownloadItem = item.GetAttached(context) as DownloadItem;
								attachedDownloadItem.Transferred = tempFileLength;
								context.SubmitChanges();
								attachedDownloadItem.CloneTo(item);
							}, String.Format("{0}TransferAgent.EnsureDownloadTempFile.Restart", this.AgentType));
							Log(String.Format("EnsureDownloadTempFile Adjusted Resume {0} Transferred {1} Total {2} TempFile {3}", item.GetName(), item.Transferred, item.Total, fileName));
						}
					}
				} else {
					// With no temp file there is nothing to resume, so any recorded progress is
					// reset to 0.
					isoStore.OpenFile(fileName, FileMode.Create).Dispose();
					if (item.Transferred > 0) {
						TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
						{
							var attachedDownloadItem = item.GetAttached(context) as DownloadItem;
							attachedDownloadItem.Transferred = 0;
							context.SubmitChanges();
							attachedDownloadItem.CloneTo(item);
						}, String.Format("{0}TransferAgent.EnsureDownloadTempFile.Start", this.AgentType));
					}
					Log(String.Format("EnsureDownloadTempFile Start {0} Transferred {1} Total {2} TempFile {3}", item.GetName(), item.Transferred, item.Total, fileName));
				}

				// Only the remaining bytes plus padding are requested. For example, Total 1000 and
				// Transferred 300 request 700 plus IsolatedStoragePaddingRequired.
				var spaceRequestForDownload = (long)(item.Total - item.Transferred) + TransferAgent.IsolatedStoragePaddingRequired;
				if (!isoStore.HasRoomFor(spaceRequestForDownload)) {
					Log(String.Format("EnsureDownloadTempFile Space Request for DownloadItem {0} Transferred {1} Total {2} TempFile {3} Space {4}", item.GetName(), item.Transferred, item.Total, fileName, spaceRequestForDownload));
					var spaceGranted = isoStore.RequestRoomFor(spaceRequestForDownload);
					if (spaceGranted) {
						Log(String.Format("EnsureDownloadTempFile Space Granted {0} Transferred {1} Total {2} TempFile {3}", item.GetName(), item.Transferred, item.Total, fileName));
					} else {
						TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
						{
							var attachedDownloadItem = item.GetAttached(context) as DownloadItem;
							// This state makes the next ResetKnownFailures cancel the download
							// instead of retrying it.
							attachedDownloadItem.Error = TransferAgentErrorStates.DownloadRoomRejected.ToString();
							context.SubmitChanges();
							attachedDownloadItem.CloneTo(item);							
						}, String.Format("{0}TransferAgent.EnsureDownloadTempFile.DownloadRoomRejected", this.AgentType));
						Log(String.Format("EnsureDownloadTempFile Space Rejected DownloadItem {0} Transferred {1} Total {2} TempFile {3}", item.GetName(), item.Transferred, item.Total, fileName));
						return false;
					}
				}
			}
			return true;
		}

		static string GetDownloadItemTempFilePath(DownloadItem item)
		{
			// The temp path is built from the item name, so two items with the same name share one
			// temp file.
			return DownloadTempFolderName + "\\" + item.GetName();
		}

		async Task<bool> DownloadItem(DownloadItem item)
		{
			// send download request
            var request = new GetFileRequest(item.DownloadUri)
			{
				UcmToken = item.UcmToken,
			};
			IResponse<Content> response = null;
			try {
				response = await request.ExecuteAsync();
			} catch (Exception exception) {
				Log(string.Format("DownloadItem Exception: DownloadItem: {0} Transferred {1} Total {2} Exception {3}", item.GetName(), item.Transferred, item.Total, exception.Message));
				HandleTransferAgentException(item, exception);
				return false;
			}

			// cancellations both in error and by server
			if (item.Cancelled)
			{
				Log(String.Format("DownloadItem Downloaded Cancelled DownloadItem: {0} Transferred {1} Total {2}", item.GetName(), item.Transferred, item.Total));
				return false;
			}
			if (!response.IsSuccess) {
				var error = response.Error;
				Log(string.Format("DownloadItem Downloaded Error: DownloadItem: {0} Transferred {1} Total {2} Error {3}", item.GetName(), item.Transferred, item.Total, GetTransferItemErrorString(error)));
				// A failed response is recorded through OnTransferItemFailed, and the error code
				// stored there drives the handling in ResetKnownFailures.
				OnTransferItemFailed(item, error.Code);
				return false;
			}

			//zip file to standard data
			var data = response.Content.Data;            
            // A zipped payload is expected to hold the file as its first entry. Only that entry is
            // extracted.
            if (response.Content.Zipped) {                
				var zippedStream = new MemoryStream(data);
                Log(String.Format("DownloadItem UnZIP DownloadItem: {0} Transferred {1} Total {2}", item.GetName(), item.Transferred, item.Total));
                using (var zipFile = ZipFile.Read(zippedStream)){
					var zipEntry = zipFile.Entries.First();
					using (var unZippedStream = new MemoryStream())
					{
						zipEntry.Extract(unZippedStream);
						data = unZippedStream.ToArray();
					}
				}
			}

            using (var stream = new MemoryStream (data)) {
                // A failure here is only logged. The size check below still decides the result.
                if (await ContentFactory.CreateFromEncryptedDownload(item.DownloadUri, item.CatalogId, item.ParentContentId, response.Content.AesKeyParameter, response.Content.Name, stream, response.Content.Type, response.Content.LastModified, response.Content.DirectoryDepth) == null) {
					Log(String.Format("DownloadItem ContentFactory.CreateFromEncryptedDownload Fail DownloadItem: {0} Transferred {1} Total {2}", item.GetName(), item.Transferred, item.Total));
				}
			}
            
			//Update transfer item
			ulong downloadItemSize = item.Total;
			var fileName = GetDownloadItemTempFilePath (item);
            Log(String.Format("DownloadItem Transferred Total: {0} TempFile {1}", downloadItemSize, fileName));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) {
                ulong fileSize = 0;

                using (var downloadedFile = store.OpenFile(fileName, FileMode.Open)) {
                    fileSize = (ulong)downloadedFile.Length;
                }

                Log(String.Format("DownloadItem Verify File Size DownloadItem: {0} Transferred {1} Total {2} File Size {3}", item.GetName(), item.Transferred, item.Total, fileSize));
                // The temp file must be exactly Total bytes long. Any other size is recorded as a
                // mismatch, and ResetKnownFailures later cancels the item.
                if (fileSize != downloadItemSize) {
                    HandleDownloadItemFileSizeMismatch(item, fileSize);
                    return false;
                }
			}
			    
            Log(String.Format("DownloadItem Downloaded DownloadItem: {0} Transferred {1} Total {2}", item.GetName(), item.Transferred, item.Total));
            TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
            {
                var attachedDownloadItem = item.GetAttached(context) as DownloadItem;
                attachedDownloadItem.Transferred = downloadItemSize;
                context.SubmitChanges();
                attachedDownloadItem.CloneTo(item);
            }, String.Format("{0}TransferAgent.DownloadItem.Downloaded", this.AgentType));
			return true;
		}

		void HandleDownloadItemFileSizeMismatch(DownloadItem item, ulong invalidFileSize)
		{
			TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
			{
				var attachedDownloadItem = item.GetAttached(context) as DownloadItem;
				// Progress drops to 0 together with the error, so the stored row never shows a
				// finished transfer with a bad file.
				attachedDownloadItem.Transferred = 0;
				attachedDownloadItem.Error = TransferAgentErrorStates.DownloadFileSizeMistmatch.ToString();
				context.SubmitChanges();
				attachedDownloadItem.CloneTo(item);
			}, String.Format("{0}TransferAgent.DownloadItem.DownloadFileSizeMistmatch", this.AgentType));
			Log(String.Format("HandleDownloadItemFileSizeMismatch DownloadItem: {0} Transferred {1} Total {2} Temp File {3} Invalid Size {4}", item.GetName(), item.Transferred, item.Total, item.GetName(), invalidFileSize));
		}
    }
}
