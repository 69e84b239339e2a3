/*
 * Wraps an activity query result: the base constructor records success and error state from the
 * query, then the tuple is unpacked into the activity list and two Operation values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class ActivityResponse : BaseResponse<MoviesStatusCodes>
    {
        public ActivityResponse(TelnezoQuery query, Tuple<List<Activity>, Operation, Operation> value)
            : base(query)
        {
            if (value != null)
            {
                // A read-only view over Item1, not a copy, so a null Item1 throws; all three
                // properties stay null without a tuple.
                Activities = new ReadOnlyCollection<Activity>(value.Item1);
                Next = value.Item2;
                Prev = value.Item3;
            }
        }

        public Operation Next { get; private set; }

        public Operation Prev { get; private set; }

        public ReadOnlyCollection<Activity> Activities { get; private set; }
    }
}
