namespace Telnezo.Api
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Telnezo.Api.Model;
  using Telnezo.Api.Response;

  public partial class TelnezoClient
  {
    /// <summary>
    /// Fetch more movies based on an original operation.
    /// <param name="operation">Original operation, will contain pagination info for fetching new movies.</param>
    /// </summary>
    public async Task<MoviesResponse> GetNextMovies(Operation operation)
    {
      // Builds a fresh Operation from the previous one's query, next start index, limit and
      // SearchAfter, so the caller's operation is not changed and can still describe the page it
      // already holds. The trending, showcase, near, contributor, by-event and kind settings are
      // copied as well.
      var op = new Operation(operation.Query, operation.NextPageStartIndex, operation.Limit, operation.SearchAfter);
      op.Trending = operation.Trending;
      op.Showcase = operation.Showcase;
      op.Near = operation.Near;
      op.Contributor = operation.Contributor;
      op.ByEvent = operation.ByEvent;
      op.Kind = operation.Kind;
      return await GetMovies(op);
    }

    /// <summary>
    /// Get movies for a user.
    /// </summary>
    /// <param name="user">User to retrieve movies from</param>
    /// <param name="kind">Kind of other's movies, all movies if null</param>
    /// <param name="contributor">Whether to get only contribution movies</param>
    /// <param name="byEvent">Whether to get movies grouped by event</param>
    /// <param name="start">Pagination param</param>
    /// <param name="limit">Pagination param</param>
    public async Task<MoviesResponse> GetMovies(UserCard user, MovieKind? kind, bool? contributor, bool byEvent, int start = 0, int limit = 10)
    {
      var query = kind != null
        ? string.Format("cut.user.pid = %22{0}%22 AND type = %22{1}%22", user.Id, kind.ToString())
        : string.Format("cut.user.pid = %22{0}%22", user.Id);
      // The first page starts at index start and holds at most limit movies, 10 by default. Later
      // pages go through GetNextMovies.
      var operation = new Operation(new Query(query), start, limit, null);
      // Kind is set only when one was given. With null it keeps its default.
      if (kind != null)
        operation.Kind = kind.ToString();
      // Contributor is set only when it is true. Both false and null leave the default, so false
      // is never sent as an explicit value.
      if (contributor == true)
        operation.Contributor = contributor;
      // ByEvent is set only when it is true. Otherwise it keeps its default.
      if (byEvent)
        operation.ByEvent = byEvent;
      return await GetMovies(operation);
    }

    /// <summary>
    /// Get movies liked by a user.
    /// </summary>
    /// <param name="user">User to retrieve likes from</param>
    /// <param name="limit">Pagination param</param>
    public async Task<MoviesResponse> GetMyLikes(UserCard user, int limit)
    {
      // Selects movies whose likeUsers include this user's pid. The %22 sequences are URL-encoded
      // double quotes around the id.
      var query = string.Format("likeUsers.pid = %22{0}%22", user.Id);
      // Always starts at index 0. Later pages should go through GetMyLikes(Operation) or
      // GetNextMovies with the returned pagination.
      var operation = new Operation(new Query(query), 0, limit, null);
      return await GetMovies(operation);
    }

    /// <summary>
    /// Takes an operation that already holds its query and paging, such as one built by
    /// GetNextMovies.
    /// </summary>
    public async Task<MoviesResponse> GetMyLikes(Operation operation)
    {
      return await GetMovies(operation);
    }

    /// <summary>
    /// Get movies from the people that the user follows.
    /// </summary>
    /// <param name="user">User to retrieve follows' movies from</param>
    public async Task<FeedsResponse> GetFeedMovies(UserCard user)
    {
      // There is no query here. The feed is chosen by the Feed flag and UserId, and the first page
      // holds 10 items.
      var op = new Operation(null, 0, 10, null);
      op.Feed = true;
      op.DetailSnippet = true;
      op.UserId = user.Id;
      var response = await GetFeedMovies(op);
      return response;
    }

    public async Task<FeedsResponse> GetFeedMovies(Operation op)
    {
      try
      {
        // The same operation is passed as both arguments.
        var response = await Api.Respondify<FeedsResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        // Records the failure in telemetry, then rethrows with a bare "throw" so the original
        // stack trace is kept. The caller still has to handle the exception.
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get followee of a user.
    /// </summary>
    /// <param name="userCard">User to retrieve followees from</param>
    /// <param name="limit">Pagination param</param>
    public async Task<FolloweesResponse> GetFollowees(UserCard userCard, int limit = 30)
    {
      // Asks for the first page of up to limit followees, 30 by default.
      var op = new Operation(null, 0, limit, null);
      op.Followees = true;
      op.UserId = userCard.Id;
      return await GetFollowees(op);
    }

    public async Task<FolloweesResponse> GetFollowees(Operation op)
    {
      try
      {
        var response = await Api.Respondify<FolloweesResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get followers of a user.
    /// </summary>
    /// <param name="userCard">User to retrieve followers from</param>
    /// <param name="limit">Pagination param</param>
    public async Task<FollowersResponse> GetFollowers(UserCard userCard, int limit = 30)
    {
      // Asks for the first page of up to limit followers, 30 by default.
      var op = new Operation(null, 0, limit, null);
      op.Followers = true;
      op.UserId = userCard.Id;
      return await GetFollowers(op);
    }

    public async Task<FollowersResponse> GetFollowers(Operation op)
    {
      try
      {
        var response = await Api.Respondify<FollowersResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Follow a user.
    /// </summary>
    /// <param name="user">User to follow</param>
    public async Task<FollowResponse> Follow(UserCard user)
    {
      // A follow acts on a single user, so the limit is 1. The target is passed as the whole
      // UserCard, not just its id.
      var op = new Operation(null, 0, 1, null);
      op.Follow = true;
      op.User = user;
      return await Follow(op);
    }

    /// <summary>
    /// Private, so a follow can only be started through Follow(UserCard), which sets the Follow
    /// flag and the user.
    /// </summary>
    private async Task<FollowResponse> Follow(Operation operation)
    {
      try
      {
        var response = await Api.Respondify<FollowResponse>.Looklate().GetOperationResponse(operation, operation);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Unfollow a user.
    /// </summary>
    /// <param name="user">User to unfollow</param>
    public async Task<FollowResponse> UnFollow(UserCard user)
    {
      // An unfollow acts on a single user, so the limit is 1.
      var op = new Operation(null, 0, 1, null);
      op.Unfollow = true;
      op.User = user;
      return await UnFollow(op);
    }

    /// <summary>
    /// Private, so an unfollow always has the Unfollow flag set by UnFollow(UserCard).
    /// </summary>
    private async Task<FollowResponse> UnFollow(Operation operation)
    {
      try
      {
        var response = await Api.Respondify<FollowResponse>.Looklate().GetOperationResponse(operation, operation);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Search movies.
    /// </summary>
    /// <param name="searchTerms">String to use for searching movies (title, plot, etc)</param>
    public async Task<MoviesResponse> SearchMovies(string searchTerms)
    {
      // SearchAfter is an empty string here rather than null, unlike most other first-page
      // operations in this class.
      var op = new Operation(null, 0, 10, "");
      op.Search = true;
      op.SearchTerms = searchTerms;
      var result = await SearchMovies(op);
      return result;
    }

    /// <summary>
    /// Takes an operation built by SearchMovies(string), or one holding later pagination.
    /// </summary>
    public async Task<MoviesResponse> SearchMovies(Operation operation)
    {
      try
      {
        var response = await Api.Respondify<MoviesResponse>.Looklate().GetOperationResponse(operation, operation);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get nearby movies.
    /// </summary>
    /// <param name="nearString">Param named "near"</param>
    public async Task<MoviesResponse> NearMovies(string nearString)
    {
      // NearMovies goes through GetMovies, not SearchMovies. The near string is passed as given.
      var op = new Operation(null, 0, 10, "");
      op.Near = nearString;
      return await GetMovies(op);
    }

    /// <summary>
    /// Get trending movies.
    /// </summary>
    public async Task<MoviesResponse> GetTrendingMovies()
    {
      // Asks for the first page of trending movies, 10 items.
      var op = new Operation(null, 0, 10, null);
      op.Trending = true;
      return await GetMovies(op);
    }

    public async Task<MoviesResponse> GetTrendingMovies(Operation operation)
    {
      return await GetMovies(operation);
    }

    /// <summary>
    /// Get showcase movies.
    /// </summary>
    public async Task<MoviesResponse> GetShowcaseMovies()
    {
      // The showcase asks for 15 items, not the usual 10.
      var op = new Operation(null, 0, 15, null);
      op.Showcase = true;
      return await GetMovies(op);
    }

    /// <summary>
    /// Get activity from the followees of a user.
    /// </summary>
    /// <param name="userCard">User whose followees activity would be retrieve</param>
    public async Task<ActivityResponse> GetFolloweeActivity(UserCard userCard)
    {
      // Asks for the first page of up to 30 activity entries from the user's followees.
      var op = new Operation(null, 0, 30, null);
      op.FolloweeActivity = true;
      op.UserId = userCard.Id;
      var response = await GetActivities(op);
      return response;
    }

    /// <summary>
    /// Get activity from a concrete user.
    /// </summary>
    /// <param name="userCard">User whose activity would be retrieved</param>
    public async Task<ActivityResponse> GetUserActivity(UserCard userCard)
    {
      // Asks for up to 30 activity entries that belong to this user.
      var op = new Operation(null, 0, 30, null);
      op.UserActivity = true;
      op.UserId = userCard.Id;
      var response = await GetActivities(op);
      return response;
    }

    public async Task<ActivityResponse> GetActivities(Operation op)
    {
      try
      {
        var response = await Api.Respondify<ActivityResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Like a cut(movie).
    /// </summary>
    /// <param name="cut">Cut to like</param>
    public async Task<MovieInfoResponse> LikeMovie(Cut cut)
    {
      // A like acts on one cut, so the limit is 1. The response holds the movie info.
      var op = new Operation(null, 0, 1, null);
      op.Cut = cut;
      op.Like = true;
      try
      {
        var response = await Api.Respondify<MovieInfoResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Delete a cut(movie).
    /// </summary>
    /// <param name="cut">Cut to delete</param>
    public async Task<EmptyMovieResponse> DeleteMovie(Cut cut)
    {
      // Sends a delete request for this cut. The response type is EmptyMovieResponse.
      var op = new Operation(null, 0, 1, null);
      op.Cut = cut;
      op.Delete = true;
      try
      {
        var response = await Api.Respondify<EmptyMovieResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Unlike a cut(movie).
    /// </summary>
    /// <param name="cut">Cut to unlike</param>
    public async Task<MovieInfoResponse> UnlikeMovie(Cut cut)
    {
      // Mirrors LikeMovie, with the Unlike flag set instead of Like.
      var op = new Operation(null, 0, 1, null);
      op.Cut = cut;
      op.Unlike = true;
      try
      {
        var response = await Api.Respondify<MovieInfoResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get a cut(movie) info.
    /// </summary>
    /// <param name="id">Cut id</param>
    public async Task<MovieInfoResponse> GetMovieInfo(string id)
    {
      // Uses the parameterless constructor, so no query or paging is given. The movie is picked by
      // Id alone.
      var op = new Operation();
      op.Id = id;
      return await GetMovieInfoFromOperation(op);
    }

    /// <summary>
    /// Get a cut(movie) info from a specific operation. Pagination depends on the start and limit values defined in the operation.
    /// </summary>
    /// <param name="op">Operation to get the movie info</param>
    public async Task<MovieInfoResponse> GetMovieInfoFromOperation(Operation op)
    {
      try
      {
        var response = await Api.Respondify<MovieInfoResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get a sources(twitter/youtube) info.
    /// </summary>
    /// <param name="source">Source type and Id (twitter/youtube video id)</param>
    public async Task<Source> GetSourceInfo(StartSource source)
    {
      var op = new Operation(null, 0, 1, null);
      op.Source = source;
      try
      {
        var response = await Api.Respondify<SourceResponse>.Looklate().GetOperationResponse(op, op);
        // Only the first source in the response is returned. If there are more, the rest are
        // dropped.
        return response.FirstSource;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Change the privacy level of a cut.
    /// </summary>
    /// <param name="privacy">Can be PUBLIC or UNLISTED</param>
    /// <param name="cut">Cut to be changed</param>
    public async Task<MovieInfoResponse> ChangeCutPrivacy(PrivacyLevel privacy, Cut cut)
    {
      // The limit is 1 because only this cut's privacy changes. The response holds the updated
      // movie info.
      var op = new Operation(null, 0, 1, null);
      op.Cut = cut;
      op.Privacy = privacy;
      try
      {
        var response = await Api.Respondify<MovieInfoResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get the likers of a cut.
    /// </summary>
    /// <param name="cut">Cut to get the likers from</param>
    public async Task<LikersResponse> GetLikers(Cut cut)
    {
      // Asks for the first page of up to 30 users who liked the cut.
      var op = new Operation(null, 0, 30, null);
      op.Cut = cut;
      op.Likers = true;
      return await GetLikers(op);
    }

    public async Task<LikersResponse> GetLikers(Operation op)
    {
      try
      {
        var response = await Api.Respondify<LikersResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get all the default video filters
    /// </summary>
    public async Task<VideoFiltersResponse> GetVideoFilters()
    {
      // Neither a user nor any paging is set. Only the Filters flag picks the request.
      var op = new Operation();
      op.Filters = true;
      return await GetVideoFilters(op);
    }

    public async Task<VideoFiltersResponse> GetVideoFilters(Operation op)
    {
      try
      {
        var response = await Api.Respondify<VideoFiltersResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get cut to be edited 
    /// </summary>
    /// <param name="cut">Simple cut id</param>
    public async Task<GetEditDataResponse> GetEditData(Cut cut)
    {
      // Only the cut and the CutToEdit flag are set. The response holds the data needed to build
      // an edit.
      var op = new Operation();
      op.Cut = cut;
      op.CutToEdit = true;

      try
      {
        var response = await Api.Respondify<GetEditDataResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Post new cut edit version
    /// </summary>
    /// <param name="editData">Element used as editing mold</param>
    /// <param name="cutPoints">List of cut points</param>
    /// <param name="visibility">Visibility of the edited cut</param>
    /// <param name="comment">Comment about edited version</param>
    public async Task<CreateCutEditResponse> CreateCutEdit(EditData editData, List<EditCutPoint> cutPoints, VisibilityLevel visibility = VisibilityLevel.CONTRIBUTORS, string comment = null)
    {
      // Visibility defaults to CONTRIBUTORS when the caller does not pass one.
      var op = new Operation();
      op.Visibility = visibility;
      // Comment and CutPoints are set by the initializer after the EditionData(editData)
      // constructor runs, so these values win over anything the constructor set. Comment may be
      // null.
      op.CutEdit = new EditionData(editData)
      {
        Comment = comment,
        CutPoints = cutPoints,
      };

      try
      {
        var response = await Api.Respondify<CreateCutEditResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <summary>
    /// Get user capabilities from API and for in-app billing.
    /// </summary>
    /// <param name="userCard">User to get capabilities from</param>
    /// <param name="lat">Current user latitude</param>
    /// <param name="lng">Current user longitude</param>
    public async Task<UserCapabilitiesResponse> GetUserCapabilities(UserCard userCard, float? lat = null, float? lng = null)
    {
      var op = new Operation();
      op.UserId = userCard.Id;
      // Reads capabilities with the GET action. Latitude and longitude are nullable and are passed
      // on as given, including null.
      op.CapabilitiesAction = CapabilitiesAction.GET;
      op.UserLat = lat;
      op.UserLng = lng;
      try
      {
        var response = await Api.Respondify<UserCapabilitiesResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }

    /// <param name="value">User card info</param>
    /// <param name="latitude">Latitude</param>
    /// <param name="longitude">Longitude</param>
    /// <param name="kind">Kind of the nearby</param>
    public async Task<NearbyResponse> GetUserNearby(UserCard value, double latitude, double longitude, NearbyKind kind)
    {
      var op = new Operation();
      op.UserId = value.Id;
      // Asks for nearby users. The kind is sent as the enum's name string.
      op.NearbyAction = NearbyAction.USERS;
      op.NearbyKind = kind.ToString();
      op.UserLat = (float)latitude;
      op.UserLng = (float)longitude;

      try
      {
        var response = await Api.Respondify<NearbyResponse>.Looklate().GetOperationResponse(op, op);
        return response;
      }
      catch (Exception e)
      {
        Telemetry.Telemetry.TrackException(e);
        throw;
      }
    }
  }
}
