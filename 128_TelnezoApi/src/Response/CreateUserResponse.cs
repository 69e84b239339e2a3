/*
 * Outcome of a create-user call: BaseResponse fills status from the query, and the supplied
 * UserCard is kept as given, possibly null.
 */
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class CreateUserResponse : BaseResponse<CreateUserStatusCodes>
    {
        public CreateUserResponse(UserCard value, TelnezoQuery query) : base(query)
        {
            UserCard = value;
        }

        public UserCard UserCard { get; private set; }
    }
}
