/*
 * Personalized request that recommends one app from a given list, with a required message and an
 * optional comment.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class SendRecommendationRequest : PersonalizedRequest
    {
        [Required]
        public string AppListId { get; set; }

        [Required]
        public Guid AppId { get; set; }

        [Required]
        public string Message { get; set; }

        [Optional]
        public string Comment { get; set; }
    }
}
