/*
 * Wraps a feeds query result: status comes from BaseResponse, and the optional tuple supplies the
 * feed list, exposed read-only without copying, and a single Next operation, with no Prev.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class FeedsResponse : BaseResponse<MoviesStatusCodes>
    {
        public FeedsResponse(TelnezoQuery query, Tuple<List<Feed>, Operation> value) : base(query)
        {
            if (value != null)
            {
                Feeds = new ReadOnlyCollection<Feed>(value.Item1);
                Next = value.Item2;
            }
        }

        public Operation Next { get; private set; }

        public ReadOnlyCollection<Feed> Feeds { get; private set; }
    }
}
