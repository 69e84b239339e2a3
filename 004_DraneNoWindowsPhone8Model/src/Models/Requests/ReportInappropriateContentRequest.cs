/*
 * Personalized request that names one entity by a string id and its EntityType. The empty
 * constructor sets nothing, so both start at their default values.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class ReportInappropriateContentRequest : PersonalizedRequest
    {
        public string EntityId { get; set; }

        public EntityType EntityType { get; set; }

        #region Ctor

        public ReportInappropriateContentRequest()
        {
        }

        #endregion Ctor
    }
}
