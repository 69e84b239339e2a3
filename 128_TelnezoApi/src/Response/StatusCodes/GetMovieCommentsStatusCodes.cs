using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values are HTTP codes; 404 means the movieId matched no movie.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum GetMovieCommentsStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when the movie with the given movieId was not found.
        /// </summary>
        MissingMovie = 404,
        MovieNotFound = MissingMovie,
    }
}
