/*
 * Personalized request that features one entity with a description and an optional date range;
 * either date may be left null.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SetFeaturedRequest : PersonalizedRequest
    {
        public Guid EntityId { get; set; }

        public EntityType EntityType { get; set; }

        public string Description { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
