/*
 * Pairs a query with the user card from verification, typed by verify-user status codes.
 */
using Telnezo.Api.Model;

namespace Telnezo.Api.Response
{
    public sealed class VerifyUserResponse : BaseResponse<StatusCodes.VerifyUserStatusCodes>
    {
        /// <summary>
        /// Takes the card before the query, the reverse of the other two responses.
        /// </summary>
        public VerifyUserResponse(UserCard value, TelnezoQuery query)
            : base(query)
        {
            Value = value;
        }

        /// <summary>
        /// Значение ответа верификации
        /// </summary>
        public UserCard Value { get; private set; }
    }
}
