/*
 * Serializable record of one issue in the library: publication and issue identity, display text,
 * cover date, download and archive state, and visibility strings. Every public property is a data
 * member, and most stateful ones are set through BindableBase's SetProperty for binding. Key
 * defaults to PubId followed by IssueId, and IsSameIssue compares only those two ids.
 */
using System;
using System.Runtime.Serialization;
using FenreVo.Common;
using System.Collections.Generic;

namespace FenreVo.Model.Library
{
    [DataContract]
	[KnownType(typeof(Publication))]
	[KnownType(typeof(BindableBase))]
    public class IssueInfo : BindableBase
    {
        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        [DataMember]
        public List<TextArticle> Articles { get; set; }
		
		[DataMember]
        public string PubId { get; set; }

        [DataMember]
        public String PublicationDisplayName { get; set; }

        [DataMember]
        public String Tagline { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public int Rating { get; set; }

        [DataMember]
        public String PublicationThumbnailUrl { get; set; }

        [DataMember]
        public String IssueId { get; set; }

        [DataMember]
        public String IssueTitle { get; set; }

        [DataMember]
        public String IssueDate { get; set; }

        [DataMember]
        public String ThumbnailUrl { get; set; }

        private string _thumbnail;
        [DataMember]
        public String Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                SetProperty(ref _thumbnail, value);
            }
        }
        
        [DataMember]
        public int CoverDateYear { get; set; }

        [DataMember]
        public int CoverDateMonth { get; set; }

        /// <summary>
        /// The visibility properties hold plain strings and start as "Collapsed".
        /// </summary>
        private String _isNewVisibility = "Collapsed";
        [DataMember]
        public String IsNewVisibility
        {
            get
            {
                return _isNewVisibility;
            }
            set
            {
                SetProperty(ref _isNewVisibility, value);
            }
        }

        private String _fileSize;
        [DataMember]
        public String FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                SetProperty(ref _fileSize, value);
            }
        }

        private String _fileSizeVisibility = "Collapsed";
        [DataMember]
        public String FileSizeVisibility
        {
            get
            {
                return _fileSizeVisibility;
            }
            set
            {
                SetProperty(ref _fileSizeVisibility, value);
            }
        }

        private bool _isDownloaded = false;
        [DataMember]
        public bool IsDownloaded{
            get{
                return _isDownloaded;
            }
            // Setting true also sets ProgressVisibility to "Collapsed". Setting false leaves
            // ProgressVisibility as it was.
            set
            {
                SetProperty(ref _isDownloaded, value);

                if (value)
                {
                    ProgressVisibility = "Collapsed";
                }
            }
        }

        private bool _isPackingListDownloaded = false;
        [DataMember]
        public bool IsPackingListDownloaded
        {
            get
            {
                return _isPackingListDownloaded;
            }
            set
            {
                SetProperty(ref _isPackingListDownloaded, value);
            }
        }

        private bool _isTOCDownloaded = false;
        [DataMember]
        public bool IsTOCDownloaded
        {
            get
            {
                return _isTOCDownloaded;
            }
            set
            {
                SetProperty(ref _isTOCDownloaded, value);
            }
        }

        [DataMember]
        public String LocalDirectory { get; set; }

        String _key;
        [DataMember]
        public String Key
        {
            // Built lazily on first read, so PubId "P1" and IssueId "42" give "P142". Once cached
            // it ignores later id changes, and a null id formats as empty text. PubId and IssueId
            // should therefore both be set before Key is first read.
            get
            {
                if(_key == null){
                    _key = string.Format("{0}{1}", PubId, IssueId);
                }

                return _key;
            }
            // An explicit value, including one restored by deserialization, replaces the computed
            // key. Setting null makes the next read rebuild it.
            set{
                SetProperty(ref _key, value);
            }
        }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool IsArchived { get; set; }

        int _pageCount = 0;
        [DataMember]
        public int PageCount
        {
            get{
                return _pageCount;
            }
            set{
                SetProperty(ref _pageCount, value);
            }
        }

        int _downloadProgress = 0;
        [DataMember]
        public int DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }

            set
            {
                SetProperty(ref _downloadProgress, value);
            }
        }

        private String _progressVisibility = "Collapsed";
        [DataMember]
        public String ProgressVisibility
        {
            get
            {
                return _progressVisibility;
            }
            
            set
            {
                SetProperty(ref _progressVisibility, value);
            }
        }

        /// <summary>
        /// Compares only IssueId and PubId, using ordinal string equality. Key and all other fields
        /// are ignored, and a null argument throws.
        /// </summary>
        public bool IsSameIssue(IssueInfo issueInfo)
        {
            return IssueId == issueInfo.IssueId && PubId == issueInfo.PubId;
        }
    }
}
