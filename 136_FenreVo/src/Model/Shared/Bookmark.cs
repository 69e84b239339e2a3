/*
 * Describes a bookmarked page by its publication, issue, excerpt and page identifiers. It derives
 * the file names of a left and a right image from those identifiers. Each image also gets an
 * ms-appdata URI under the current profile's Bookmarks folder in local app data.
 */
using System;
using FenreVo.Common;
using FenreVo.Util;

namespace FenreVo.Model.Shared
{
    public class Bookmark: BindableBase
    {
        public string PublicationId { get; set; }
        public string PublicationName { get; set; }
        public string PublicationDate { get; set; }
        public string IssueId { get; set; }
        public string CategoryId { get; set; }
        public string ExcerptId { get; set; }
        public string ArticleName { get; set; }
        public string PageNumber { get; set; }
        public string ThumbnailUrl { get; set; }
        public DateTime Created { get; set; }

        public string LeftImageFileName
        {
            get
            {
                // The name joins the parts with no separator, and a null part adds nothing. For
                // example, ids "P1", "I2", "E3" and page "4" give "P1I2E34l.jpg". The same parts
                // also give "P1I2E3" + "4" as "P1I2E34", so different splits can produce the same
                // text.
                return PublicationId + IssueId + ExcerptId + PageNumber + "l.jpg";
            }
        }

        public string LeftImageUriString
        {
            get
            {
                // ProfileId is read from SettingManager on every get, so the URI follows whichever
                // profile is current; a null Profile throws.
                return "ms-appdata:///local/metadata/users/" + SettingManager.Instance.Profile.ProfileId + "/Bookmarks/" + LeftImageFileName;
            }
            // Assigned values are discarded, so the URI is always rebuilt from the identifiers.
            set { }
        }

        public string RightImageFileName
        {
            get
            {
                return PublicationId + IssueId + ExcerptId + PageNumber + "r.jpg";
            }
        }

        public string RightImageUriString
        {
            get
            {
                return "ms-appdata:///local/metadata/users/" + SettingManager.Instance.Profile.ProfileId + "/Bookmarks/" + RightImageFileName;
            }
            set { }
        }

        /// <summary>
        /// Leaves every string null and Created at the default DateTime.
        /// </summary>
        public Bookmark() { }

        public Bookmark(
                string PublicationId,
                string PublicationName,
                string PublicationDate,
                string IssueId,
                string CategoryId,
                string ExcerptId,
                string ArticleName,
                string PageNumber,
                string ThumbnailUrl,
                DateTime Created)
        {
            this.PublicationId = PublicationId;
            this.PublicationName = PublicationName;
            this.PublicationDate = PublicationDate;
            this.IssueId = IssueId;
            this.CategoryId = CategoryId;
            this.ExcerptId = ExcerptId;
            this.ArticleName = ArticleName;
            this.PageNumber = PageNumber;
            this.ThumbnailUrl = ThumbnailUrl;
            this.Created = Created;
        }
    }
}
