using System;
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// The XML root keeps the unversioned element name, so the V3 class name does not change the
    /// wire element.
    /// </summary>
    [XmlRoot("NewAppsFeedRequest")]
    public class NewAppsFeedRequestV3 : PersonalizedRequest
    {
        /// <summary>
        /// Index of the page to return
        /// </summary>
        [Required]
        public int PageNumber { get; set; }

        /// <summary>
        /// Number of elements in the page.
        /// Value must be between 1 and 1000
        /// </summary>
        [Required]
        public int PageSize { get; set; }
    }
}
