/*
 * Wraps a movies query result: status from BaseResponse, then cuts and a Next operation from the
 * tuple.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telnezo.Api.Model;
using Telnezo.Api.Response.StatusCodes;

namespace Telnezo.Api.Response
{
    public sealed class MoviesResponse : BaseResponse<MoviesStatusCodes>
    {
        /// <summary>
        /// The tuple defaults to null, so a caller passing only the query gets Cuts and Next left
        /// null.
        /// </summary>
        public MoviesResponse(TelnezoQuery query, Tuple<List<Cut>, Operation> value = null) : base(query)
        {
            if (value != null)
            {
                Cuts = new ReadOnlyCollection<Cut>(value.Item1);
                Next = value.Item2;
            }
        }

        public Operation Next { get; private set; }

        public ReadOnlyCollection<Cut> Cuts { get; private set; }
    }
}
