/*
 * Wraps a movie-comments query result: status comes from BaseResponse, and the optional tuple
 * gives the comment list and a Next operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class GetMovieCommentsResponse : BaseResponse<GetMovieCommentsStatusCodes>
    {
        public GetMovieCommentsResponse(TelnezoQuery query, Tuple<List<Comment>, Operation> value) : base(query)
        {
            if (value != null)
            {
                Comments = new ReadOnlyCollection<Comment>(value.Item1);
                Next = value.Item2;
            }
        }


        /// <summary>
        /// Typed as the IReadOnlyCollection interface though it holds a ReadOnlyCollection; null
        /// when no tuple was given.
        /// </summary>
        public IReadOnlyCollection<Comment> Comments { get; private set; }

        public Operation Next { get; private set; }
    }
}
