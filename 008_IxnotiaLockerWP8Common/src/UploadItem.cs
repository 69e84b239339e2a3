using Ixnotia.Locker.Models;
using Ixnotia.Locker.Api.Sharing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Windows.Storage;
using Ixnotia.Locker.Api;

namespace Ixnotia.Locker.WP8.Common
{
    // Windows phone really requires that you specify the element name, otherwise it picks the property
    // name which causes xml serialization *deserialization* to omit the element name.
    // we know this file is being deserialized because without these settings, serialization is fine, it
    // just discards the element name in the xml it writes for these properties which makes them
    // unrecoverable later when it attempts to read the file to deserialize and can't find them.
    [XmlRoot(Namespace = "")]
    public class UploadItem : TransferItem
    {
        [XmlElement]
        public string UcmToken { get; set; }

        [XmlElement]
        public string UcmId { get; set; }

        [XmlElement]
        public override long? ContentId { get; set; }

        [XmlElement]
        public bool IsUserRequestAllowCellular { get; set; }

        [XmlElement(ElementName = "DateCreated")]
        public string DateCreatedString { get; set; }

        private DateTimeOffset? _dateCreated;
        [XmlIgnore]
        public DateTimeOffset DateCreated
        {
            get
            {
                // The parsed value is cached, so a later change to DateCreatedString alone will
                // not be seen; set DateCreated instead.
                if (_dateCreated == null)
                {
                    // A missing string is treated as MinValue rather than an error.
                    if (string.IsNullOrEmpty(DateCreatedString))
                        return (_dateCreated = DateTimeOffset.MinValue).Value;

                    var rt = DateTimeOffset.MinValue;

                    // try to parse our preferred way; should work for all ms and ember versions
                    if (DateTimeOffset.TryParseExact(DateCreatedString, "o", null, System.Globalization.DateTimeStyles.None, out rt))
                        return (_dateCreated = rt).Value;

                    // try again the old fashioned way; should work for all ms clients in older versions
                    return (_dateCreated = new DateTimeOffset(DateTime.Parse(DateCreatedString))).Value;
                }
                return _dateCreated.Value;
            }
            set
            {
                // Keeps the cache and the serialized string in step so both forms round-trip.
                _dateCreated = value;
                // we'll explicitly parse this as o because multiple clients use o and one of them requires o
                DateCreatedString = value.ToString("o");
            }
        }

        private string _name;
        public override string GetAlbumName()
        {
            // Resolving to a full path first means a trailing separator or relative segments still
            // give the containing folder name.
            return !string.IsNullOrEmpty(Path) ? System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path))) : null;
        }
        public override string GetName()
        {
            // Computed once and cached; a later change to Path does not update the name.
            return (_name = _name ?? (string.IsNullOrEmpty(Path) ? null : System.IO.Path.GetFileName(Path)));
        }

        private StorageFile _storageFile;
        public async Task<StorageFile> GetStorageFile()
        {
            // Once the file is marked not found, no lookup is tried again and null is returned.
            if (_storageFile != null || Error == TransferAgentErrorStates.FileNotFound.ToString())
                return _storageFile;

            _storageFile = await StorageFileHelper.GetFileFromPathAsync(Path);

            if (_storageFile == null)
                Error = TransferAgentErrorStates.FileNotFound.ToString();

            return _storageFile;
        }

        /// <summary>
        /// Retrieve the persisted information corresponding to this in-memory tasking item.
        /// </summary>
        public override TransferItem GetAttached(TransfersDataContext context)
        {
            return context.UploadItems.FirstOrDefault(x => x.Id == Id);
        }

        public override void Complete(TransferAgent transferAgent, List<TransferItem> batchItems, ShareBatch shareBatch, bool batchIsComplete)
        {
            // Fire-and-forget: the completion moves the easy-upload watermark before this returns (so
            // the next camera roll inventory does not queue the file again); its sharing goes on
            // unobserved. Every batch item must be an UploadItem or the cast throws.
            transferAgent.HandleCompletion(this, batchItems.Cast<UploadItem>().ToList(), shareBatch, batchIsComplete);
        }

        public override IEnumerable<TransferItem> GetBatchItems(TransfersDataContext context)
        {
            return context.UploadItems.Where(x => x.BatchGuid == BatchGuid);
        }
        
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            
            if (obj.GetType() != typeof(UploadItem))
                return false;
            
            // Items are equal only by path and file name; other fields are ignored. GetHashCode is
            // not overridden to match.
            return string.Equals(((UploadItem)obj).Path, this.Path) && string.Equals(((UploadItem)obj).GetName(), this.GetName());
        }
        
        public override void CloneTo(TransferItem that)
        {
            base.CloneTo(that);
            var uploadThat = that as UploadItem;
            if (uploadThat == null)
                return;
            // Setting through the property also rewrites the target's DateCreatedString in "o"
            // form.
            uploadThat.DateCreated = this.DateCreated;
            uploadThat.UcmToken = this.UcmToken;
            uploadThat.UcmId = this.UcmId;
            uploadThat.ContentId = this.ContentId;
            uploadThat.IsUserRequestAllowCellular = this.IsUserRequestAllowCellular;
        }

        public LibraryItemType ItemType { get; set; }

        [XmlIgnore]
        public override ContentItemType ShareableItemType
        {
            get { return ContentItemType.Files; }
        }

        /// <summary>
        /// Determines if a task can be deleted from the persisted task list.
        /// </summary>
        public override bool IsDeletable()
        {
            // A cancelled item or one that already has a server content id can be removed.
            // Otherwise it must have a known size and be fully sent; a zero Total never counts as
            // done.
            if (Cancelled || ContentId.HasValue)
                return true;

            return this.Total > 0 && Transferred == Total;
        }
    }
}
