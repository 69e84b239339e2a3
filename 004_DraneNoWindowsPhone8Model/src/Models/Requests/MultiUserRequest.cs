using System;
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Requests several users at once by their Guid ids.
    /// </summary>
    public class MultiUserRequest : PersonalizedRequest
    {
        /// <summary>
        /// List of the requested users
        /// </summary>
        [Required]
        public List<Guid> UserIds { get; set; }
    }
}
