/*
 * Personalized request that names a list by id and carries its item ids. The constructor starts
 * ItemIds as an empty list, so items can be added without a null check.
 */
using System;
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class ReorderListRequest : PersonalizedRequest
    {
        public string AppListId { get; set; }

        public List<Guid> ItemIds { get; set; }

        public ReorderListRequest()
        {
            ItemIds = new List<Guid>();
        }
    }
}
