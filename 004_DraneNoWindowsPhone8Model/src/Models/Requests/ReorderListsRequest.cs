/*
 * Personalized request that carries a list of app list ids. The constructor starts the list empty,
 * so ids can be added directly.
 */
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class ReorderListsRequest : PersonalizedRequest
    {
        public List<string> AppListIds { get; set; }

        public ReorderListsRequest()
        {
            AppListIds = new List<string>();
        }
    }
}
