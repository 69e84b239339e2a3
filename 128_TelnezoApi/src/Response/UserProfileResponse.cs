/*
 * Pairs a query with the user profile it returned, typed by user-profile status codes.
 */
using Telnezo.Api.Model;

namespace Telnezo.Api.Response
{
    public sealed class UserProfileResponse : BaseResponse<StatusCodes.UserProfileStatusCodes>
    {
        public UserProfileResponse(TelnezoQuery query, UserProfile value)
            : base(query)
        {
            Value = value;
        }

        /// <summary>
        /// Callers may replace this after construction.
        /// </summary>
        public UserProfile Value { get; set; } 
    }
}
