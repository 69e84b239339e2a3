/*
 * Personalized request that places one app, by its id, at an integer Order position.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SetFavouriteAppRequest : PersonalizedRequest
    {
        public Guid AppId { get; set; }

        public int Order { get; set; }
    }
}
