/*
 * Wraps a likers query result typed by MovieInfoStatusCodes: BaseResponse sets status, then the
 * optional tuple supplies users as a read-only view over Item1 and one Next operation; both stay
 * null without a tuple.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public class LikersResponse : BaseResponse<MovieInfoStatusCodes>
    {
        public LikersResponse(TelnezoQuery query, Tuple<List<UserCard>, Operation> value) : base(query)
        {
            if (value != null)
            {
                Likers = new ReadOnlyCollection<UserCard>(value.Item1);
                Next = value.Item2;
            }
        }

        public ReadOnlyCollection<UserCard> Likers { get; private set; }

        public Operation Next { get; private set; }
    }
}
