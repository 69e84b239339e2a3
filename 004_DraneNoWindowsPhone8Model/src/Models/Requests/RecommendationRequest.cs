/*
 * Personalized request that identifies one recommendation by its required Guid id.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class RecommendationRequest : PersonalizedRequest
    {
        [Required]
        public Guid RecommendationId { get; set; }
    }
}
