using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixnotia.Locker.Api.Sharing;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// One queued transfer, kept in the transfer database (TransfersDataContext) that the app and
    /// its agents share: which agent owns it, how far it got, and the batch it was queued with.
    /// Agents work on detached copies: GetAttached finds the stored row, CloneTo copies it back.
    /// </summary>
    public abstract class TransferItem : ContentItem
    {
        [XmlElement]
        public int Id { get; set; }

        /// <summary>
        /// The agent (AgentTypes value) that owns the item; null when none does.
        /// </summary>
        [XmlElement]
        public int? AgentId { get; set; }

        [XmlElement]
        public DateTime? LastActivity { get; set; }

        /// <summary>
        /// The file on the phone, or where a download goes.
        /// </summary>
        [XmlElement]
        public string Path { get; set; }

        [XmlElement]
        public ulong Transferred { get; set; }

        [XmlElement]
        public ulong Total { get; set; }

        /// <summary>
        /// "CODE: message" from the service (GetTransferItemErrorString) or a TransferAgentErrorStates
        /// name; an item with an error is not picked again.
        /// </summary>
        [XmlElement]
        public string Error { get; set; }

        [XmlElement]
        public bool Cancelled { get; set; }

        [XmlElement]
        public int RetryCount { get; set; }

        [XmlElement]
        public DateTime? NextRetryDateTime { get; set; }

        [XmlElement]
        public string ContentUrl { get; set; }

        [XmlElement]
        public string TranscodingStatus { get; set; }

        /// <summary>
        /// Queued by the camera-roll inventory rather than by the user.
        /// </summary>
        [XmlElement]
        public bool IsEasyUpload { get; set; }

        [XmlElement]
        public bool IsUserRequest { get; set; }

        [XmlElement]
        public DateTime UserRequestDate { get; set; }

        [XmlElement]
        public Guid BatchGuid { get; set; }

        [XmlElement]
        public int BatchItemIndex { get; set; }

        [XmlElement]
        public Guid? ShareBatchId { get; set; }

        /// <summary>
        /// The items queued with this one, read by ResolveBatchItems when the item is picked.
        /// </summary>
        [XmlIgnore]
        public List<TransferItem> BatchItems { get; private set; }

        [XmlIgnore]
        public ShareBatch ShareBatch { get; private set; }

        public abstract TransferItem GetAttached(TransfersDataContext context);

        public abstract IEnumerable<TransferItem> GetBatchItems(TransfersDataContext context);

        public abstract string GetName();

        public virtual string GetAlbumName()
        {
            return null;
        }

        public virtual bool IsDeletable()
        {
            return Cancelled || (Total > 0 && Transferred == Total);
        }

        public void ResolveBatchItems(TransfersDataContext context)
        {
            BatchItems = GetBatchItems(context).ToList();
            ShareBatch = ShareBatchId.HasValue ? context.ShareBatches.FirstOrDefault(x => x.Id == ShareBatchId.Value) : null;
        }

        public virtual void CloneTo(TransferItem that)
        {
            that.Id = Id;
            that.AgentId = AgentId;
            that.LastActivity = LastActivity;
            that.Path = Path;
            that.Transferred = Transferred;
            that.Total = Total;
            that.Error = Error;
            that.Cancelled = Cancelled;
            that.RetryCount = RetryCount;
            that.NextRetryDateTime = NextRetryDateTime;
            that.ContentUrl = ContentUrl;
            that.TranscodingStatus = TranscodingStatus;
            that.IsEasyUpload = IsEasyUpload;
            that.IsUserRequest = IsUserRequest;
            that.UserRequestDate = UserRequestDate;
            that.BatchGuid = BatchGuid;
            that.BatchItemIndex = BatchItemIndex;
            that.ShareBatchId = ShareBatchId;
        }

        /// <summary>
        /// Called once the item is done; batchIsComplete tells whether the rest of its batch is too.
        /// </summary>
        public virtual void Complete(TransferAgent transferAgent, List<TransferItem> batchItems, ShareBatch shareBatch, bool batchIsComplete)
        {
        }
    }
}
