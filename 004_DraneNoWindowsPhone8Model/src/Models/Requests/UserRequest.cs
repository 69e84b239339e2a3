using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class UserRequest : PersonalizedRequest
    {
        /// <summary>
        /// UserId to retrieve information about
        /// </summary>
        public Guid UserId { get; set; }
    }
}
