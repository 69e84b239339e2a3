using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixnotia.Locker.WP8.Common.EasyUpload;
using Windows.Storage;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".3gp", ".wmv" };

        /// <summary>
        /// Finished items stay in the transfer database this long after their last activity (so the
        /// app can show them) before ReleaseZombieTransfers removes them.
        /// </summary>
        protected static readonly TimeSpan DeletableLastActivityThreshold = TimeSpan.FromDays(1);

        /// <summary>
        /// Set when the service refused an upload for the user's full storage; no upload is picked
        /// until an upload id is granted again.
        /// </summary>
        protected bool UploadQuotaExceeded { get; set; }

        protected void ResetUploadQuotaExceeded()
        {
            UploadQuotaExceeded = false;
        }

        public static bool HasVideoExtension(string fileName)
        {
            return VideoExtensions.Contains(Path.GetExtension(fileName), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A new upload of a file on the phone; the camera roll's are easy uploads, the user's not.
        /// </summary>
        protected static UploadItem CreateUploadItem(UploadItemInfo info, Guid batchGuid, bool isUserRequest, ShareBatch shareBatch, int batchItemIndex, DateTime userRequestDate)
        {
            return new UploadItem
            {
                Path = info.Path,
                DateCreated = info.DateCreated,
                Total = info.Size ?? 0,
                IsUserRequestAllowCellular = info.IsAllowCellular,
                IsUserRequest = isUserRequest,
                IsEasyUpload = !isUserRequest,
                BatchGuid = batchGuid,
                BatchItemIndex = batchItemIndex,
                ShareBatchId = shareBatch == null ? (Guid?)null : shareBatch.Id,
                UserRequestDate = userRequestDate,
            };
        }

        /// <summary>
        /// Queues the item under the next free id with its batch (and the batch's share, once).
        /// The caller submits the context.
        /// </summary>
        public static void AddUploadItem(TransfersDataContext context, UploadItem uploadItem, Guid batchGuid, ShareBatch shareBatch)
        {
            uploadItem.Id = context.UploadItems.Concat<TransferItem>(context.DownloadItems).Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            uploadItem.BatchGuid = batchGuid;
            if (shareBatch != null)
            {
                uploadItem.ShareBatchId = shareBatch.Id;
                if (!context.ShareBatches.Any(x => x.Id == shareBatch.Id))
                    context.ShareBatches.Add(shareBatch);
            }
            context.UploadItems.Add(uploadItem);
        }

        private static bool IsDeviceMediaItemFileQueued(IDeviceMediaItemFile deviceMediaItemFile, IEnumerable<UploadItem> queuedUploadFiles, out UploadItem queuedUploadItem)
        {
            queuedUploadItem = queuedUploadFiles.FirstOrDefault(x => string.Equals(x.Path, deviceMediaItemFile.Path, StringComparison.OrdinalIgnoreCase));
            return queuedUploadItem != null;
        }

        private static bool DoesQueuedUploadDateCreatedMatchDeviceMediaItemFile(UploadItem uploadItem, IDeviceMediaItemFile deviceMediaItemFile)
        {
            return uploadItem.DateCreated == deviceMediaItemFile.DateCreated;
        }

        private bool DoesQueuedUploadDateCreatedMatchDeviceMediaItemFile(UploadItem uploadItem, StorageFile file)
        {
            return uploadItem.DateCreated == file.DateCreated;
        }

        /// <summary>
        /// Writes what was set on the item the agent holds to its stored row.
        /// </summary>
        private static void Persist(TransferItem item, TransfersDataContext context)
        {
            var attached = context == null ? null : item.GetAttached(context);
            if (attached == null) return;
            item.CloneTo(attached);
            context.SubmitChanges();
        }

        private void RemoveQueuedUploadItem(UploadItem uploadItem, TransfersDataContext context)
        {
            context.UploadItems.RemoveAll(x => x.Id == uploadItem.Id);
            Log(string.Format("RemoveQueuedUploadItem {0}", uploadItem.GetName()));
        }

        /// <summary>
        /// Keeps how far the upload got, so the next chunk (in this run or the next) starts there.
        /// </summary>
        private void OnUploadProgress(UploadItem item, uint bytesSent, ulong completedBytes)
        {
            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, context =>
            {
                var attached = context == null ? null : item.GetAttached(context);
                if (attached == null) return;
                attached.Transferred = completedBytes;
                attached.LastActivity = DateTime.Now;
                context.SubmitChanges();
                attached.CloneTo(item);
            }, string.Format("{0}TransferAgent.OnUploadProgress", AgentType));
            UpdateUploadProgress(item);
        }

        /// <summary>
        /// Takes the item out of the queue: sent in full, or (fileRemoved) cancelled because its file
        /// is gone. The row stays until it may be deleted. False when the row could not be written.
        /// </summary>
        private bool DequeueAfterSuccess(UploadItem item, bool fileRemoved, TransfersDataContext context = null)
        {
            bool dequeued = false;
            Action<TransfersDataContext> dequeue = c =>
            {
                var attached = c == null ? null : item.GetAttached(c);
                if (attached == null) return;
                if (fileRemoved)
                {
                    attached.Cancelled = true;
                    attached.Error = TransferAgentErrorStates.FileNotFound.ToString();
                }
                else
                {
                    attached.Transferred = attached.Total;
                }
                attached.LastActivity = DateTime.Now;
                dequeued = c.SubmitChanges();
                attached.CloneTo(item);
            };
            if (context != null)
                dequeue(context);
            else
                TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, dequeue, string.Format("{0}TransferAgent.DequeueAfterSuccess", AgentType));
            return dequeued;
        }

        /// <summary>
        /// The progress of the item's batch: how many of its items are done and the share of its
        /// bytes sent.
        /// </summary>
        private void UpdateUploadProgress(UploadItem item)
        {
            var batch = item.BatchItems ?? new List<TransferItem> { item };
            var total = batch.Sum(x => (double)x.Total);
            UploadProgress = new UploadProgressInfo
            {
                BatchGuid = item.BatchGuid,
                BatchSize = batch.Count,
                CompletedBatchItems = batch.Count(x => x.Total > 0 && x.Transferred == x.Total),
                PercentageProgress = total > 0 ? batch.Sum(x => (double)x.Transferred) / total : 0,
            };
        }

        /// <summary>
        /// Tells the item it is done, with its batch and whether the whole batch is.
        /// </summary>
        private void HandleCompletion(TransferItem item)
        {
            List<TransferItem> batchItems = null;
            bool batchIsComplete = false;
            TransfersDataContext.Using(AcquisitionTimeoutMilliseconds, context =>
            {
                if (context == null) return;
                item.ResolveBatchItems(context);
                batchItems = item.BatchItems;
                batchIsComplete = batchItems.All(x => x.Cancelled || (x.Total > 0 && x.Transferred == x.Total));
            }, string.Format("{0}TransferAgent.HandleCompletion", AgentType));
            item.Complete(this, batchItems ?? new List<TransferItem> { item }, item.ShareBatch, batchIsComplete);
        }
    }
}
