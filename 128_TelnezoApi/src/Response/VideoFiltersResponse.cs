/*
 * Wraps the video filters returned for a query in a response whose status codes are
 * FilterStatusCodes, passing the query to the base response.
 */
namespace Telnezo.Api.Response
{
    using System.Collections.Generic;
    using Telnezo.Api.Model;
    using Telnezo.Api.Response.StatusCodes;

    public class VideoFiltersResponse: BaseResponse<FilterStatusCodes>
    {
        public VideoFiltersResponse(TelnezoQuery query, List<VideoFilter> filters)
            : base(query)
        {
            VideoFilters = filters;
        }

        public List<VideoFilter> VideoFilters { get; set; }
    }
}
