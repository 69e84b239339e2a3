/*
 * Personalized request with no fields of its own; its constructor sets nothing.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class TopListsRequest : PersonalizedRequest
    {
        #region Ctor

        public TopListsRequest()
        {
        }

        #endregion Ctor
    }
}
