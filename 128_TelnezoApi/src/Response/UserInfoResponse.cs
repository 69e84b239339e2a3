/*
 * Pairs a query with the user card it returned, typed by user-info status codes.
 */
using Telnezo.Api.Model;

namespace Telnezo.Api.Response
{
    public sealed class UserInfoResponse : BaseResponse<StatusCodes.UserInfoStatusCodes>
    {
        public UserInfoResponse(TelnezoQuery query, UserCard value)
            : base(query)
        {
            Value = value;
        }

        /// <summary>
        /// Assigned only by the constructor.
        /// </summary>
        public UserCard Value { get; private set; }
    }
}
