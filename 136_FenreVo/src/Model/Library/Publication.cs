/*
 * Groups the issues of one publication in the library and fills every field from a single
 * IssueInfo. The id, display name, rating and thumbnail URL are copied from it. That one issue
 * becomes both the only entry in IssueInfos and LatestIssueInfo. ReflowableAsset pairs an asset
 * type with a URL, and TextArticle holds the listing fields of one article.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace FenreVo.Model.Library
{
    [DataContract]
    [KnownType(typeof(IssueInfo))]
    public class Publication
    {
        /// <summary>
        /// Thumbnail starts out equal to ThumbnailUrl, and the same IssueInfo instance is shared by
        /// the collection and LatestIssueInfo; a null info throws on the first read.
        /// </summary>
        public Publication(IssueInfo info)
        {
            PubId = info.PubId;
            DisplayName = info.PublicationDisplayName;
            Rating = info.Rating;
            ThumbnailUrl = info.PublicationThumbnailUrl;
            Thumbnail = ThumbnailUrl;
            IssueInfos = new ObservableCollection<IssueInfo>()
            {
                info
            };
            LatestIssueInfo = info;
        }
        [DataMember]
        public string PubId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public int Rating { get; set; }

        [DataMember]
        public string ThumbnailUrl { get; set; }

        [DataMember]
        public string Thumbnail { get; internal set; }

        [DataMember]
        public ObservableCollection<IssueInfo> IssueInfos { get; set; }

        [DataMember]
        public IssueInfo LatestIssueInfo { get; set; }
    }

    public class ReflowableAsset
    {
        public ReflowableAssetType Type { get; set; }
        public string Url { get; set; }
    }

    public class TextArticle
    {
        public String FileName { get; set; }
        public string SectionTitle { get; set; }
        public string Title { get; set; }
        public int PageNumber { get; set; }
        public string Blurb { get; set; }
        public string Folio { get; set; }
    }
}
