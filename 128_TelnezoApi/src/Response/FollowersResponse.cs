/*
 * Wraps a followers query result in the same shape as FolloweesResponse but typed by
 * FollowersStatusCodes: status from the query, then users and two Operation values from the tuple.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class FollowersResponse : BaseResponse<FollowersStatusCodes>
    {
        public FollowersResponse(TelnezoQuery query, Tuple<List<UserCard>, Operation, Operation> value) : base(query)
        {
            if (value != null)
            {
                // Wraps Item1 in place, so later changes to that list show through Followers; null
                // without a tuple.
                Followers = new ReadOnlyCollection<UserCard>(value.Item1);
                Next = value.Item2;
                Prev = value.Item3;
            }
        }

        public ReadOnlyCollection<UserCard> Followers { get; private set; }
        public Operation Next { get; private set; }
        public Operation Prev { get; private set; }
    }
}
