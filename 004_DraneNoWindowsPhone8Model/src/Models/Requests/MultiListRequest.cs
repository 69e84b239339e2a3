using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Requests several app lists by id in one call.
    /// </summary>
    public class MultiListRequest : PersonalizedRequest
    {
        /// <summary>
        /// List of the requested AppListId
        /// </summary>
        [Required]
        public List<string> AppListIds { get; set; }

        /// <summary>
        /// if true, more warnings may be returned, for debugging purpose
        /// Note : this value is not serialized
        /// </summary>
        public bool Debug { get; set; }
    }
}
