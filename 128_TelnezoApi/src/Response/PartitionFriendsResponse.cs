/*
 * Carries six lists from a six-item tuple, three for Facebook and three for contacts: user cards
 * for followings and non-followings, and strings for non-users; BaseResponse sets status first.
 */
using System;
using System.Collections.Generic;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public class PartitionFriendsResponse : BaseResponse<PartitionFriendsStatusCodes>
    {
        public PartitionFriendsResponse(TelnezoQuery query, Tuple<IList<UserCard>, IList<UserCard>, IList<string>, IList<UserCard>, IList<UserCard>, IList<string>> tuple) 
            : base(query)
        {
            // A null tuple leaves all six lists null while the status fields are still set.
            if (tuple == null)
            {
                return;
            }

            // Lists are stored as given, not wrapped or copied, so callers share them and can
            // change them.
            FacebookFollowings = tuple.Item1;
            FacebookNotFollowings = tuple.Item2;
            FacebookNotUsers = tuple.Item3;
            ContactsFollowings = tuple.Item4;
            ContactsNotFollowings = tuple.Item5;
            ContactsNotUsers = tuple.Item6;
        }

        public IList<UserCard> FacebookFollowings { get; private set; }
        public IList<UserCard> FacebookNotFollowings { get; private set; }
        public IList<string> FacebookNotUsers { get; private set; }
        public IList<UserCard> ContactsFollowings { get; private set; }
        public IList<UserCard> ContactsNotFollowings { get; private set; }
        public IList<string> ContactsNotUsers { get; private set; }
    }
}
