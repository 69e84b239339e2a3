/*
 * Fetches paged lists of movie cuts, and user activity, through the client's shared request
 * plumbing. Each movie method gets an operation, pairs it with a JSON extractor and passes both to
 * ProcessRequest. It then wraps the query and the extracted value in a MoviesResponse. The
 * extractor reads cuts from results.cuts.data and, when hasMore is true, also returns the nextPage
 * operation, which GetNextPage accepts to fetch the following page. The activity methods choose an
 * operation from the given user card and delegate to a GetActivityAsync overload that takes an
 * operation.
 */
namespace Telnezo.Api
{
    using Model;
    using Telnezo.Api.Request;
    using Telnezo.Api.Response;
    using Telnezo.Api.Util;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using Telnezo.Api.Authentication;
    using Newtonsoft.Json.Linq;
    using GalaSoft.MvvmLight.Messaging;
    using Newtonsoft.Json;
    using Helper;

    public partial class TelnezoClient
    {
        #region Methods

        public async Task<MoviesResponse> GetLocalCutsAsync(string nearString)
        {
            // The query always starts with '?', so an empty or whitespace nearString leaves the
            // URL ending in a bare '?'.
            var queryBuilder = new StringBuilder("?");

            if (!string.IsNullOrWhiteSpace(nearString))
            {
                // The "{0}" format appends nearString unchanged, with no encoding, so the caller
                // supplies the whole query text: "lat=1&lon=2" yields "?lat=1&lon=2".
                queryBuilder.AppendFormat("{0}", nearString);
            }

            var operation = GetOperation("searchMovies");

            //
            // sanitize the URL - everything is coming in with the '?' already, which isn't
            // great as we are currently overriding the operation ... which might not always
            // be correct
            if (operation.Url.Contains("?"))
            {
                // Any query already on the operation URL is cut off first, so "…/search?x=1"
                // becomes "…/search" before the new query is added, and the two queries never
                // combine.
                operation.Url = operation.Url.Substring(0, operation.Url.IndexOf("?"));
            }

            operation.Url = operation.Url + queryBuilder;

            // The extractor returns the page's cuts together with the operation for the next page,
            // or null when there is no further page.
            Func<JObject, Tuple<List<Cut>, Operation>> cutExtractor = (json) =>
            {
                var result = new List<Cut>();
                Operation nextPageOperation = null;
                // Any exception, such as a missing key or a failed cast, ends extraction here.
                // Cuts added before it are kept and nextPageOperation stays null, so a malformed
                // page reads as the last page.
                try
                {
                    var cutsTokens = (JArray)json["results"]["cuts"]["data"];

                    foreach (var cutToken in cutsTokens.Children())
                    {
                        result.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)cutToken));
                    }

                    // A missing hasMore key is treated like false, so no next page is offered.
                    if (json["results"]["cuts"]["hasMore"] != null)
                    {
                        var hasMore = json["results"]["cuts"]["hasMore"].Value<bool>();
                        if (hasMore)
                        {
                            // The nextPage operation is deserialized as a whole, so its URL
                            // already carries whatever paging state the service put in it.
                            nextPageOperation = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                return Tuple.Create(result, nextPageOperation);
            };

            // The tuple built by the extractor arrives as response.Value, next to the query that
            // produced it.
            var response = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation, action: cutExtractor);

            var actualResponse = new MoviesResponse(response.Query, response.Value);

            return actualResponse;
        }


        /// <summary>
        /// Takes an operation returned with an earlier page and fetches that page, reading the
        /// reply with the same extractor as the other movie methods.
        /// </summary>
        public async Task<MoviesResponse> GetNextPage(Operation operation)
        {
            Func<JObject, Tuple<List<Cut>, Operation>> cutExtractor = (json) =>
            {
                var result = new List<Cut>();
                Operation nextPageOperation = null;
                try
                {
                    var cutsTokens = (JArray)json["results"]["cuts"]["data"];

                    foreach (var cutToken in cutsTokens.Children())
                    {
                        result.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)cutToken));
                    }

                    if (json["results"]["cuts"]["hasMore"] != null)
                    {
                        var hasMore = json["results"]["cuts"]["hasMore"].Value<bool>();
                        if (hasMore)
                        {
                            nextPageOperation = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                return Tuple.Create(result, nextPageOperation);
            };

            var response = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation, action: cutExtractor);

            var actualResponse = new MoviesResponse(response.Query, response.Value);

            return actualResponse;
        }

        public async Task<MoviesResponse> GetTrendingMoviesAsync()
        {
            // The trending list is found by the "trendingMovies" key and then fetched by the
            // private overload, which does the extraction.
            var operation = GetOperation("trendingMovies");
            var response = await GetTrendingMovies(operation);
            return response;
        }

        /// <summary>
        /// Fetches trending cuts for a given operation and returns the list with any next-page
        /// operation, read by the same extractor as the other movie methods.
        /// </summary>
        private async Task<MoviesResponse> GetTrendingMovies(Operation operation)
        {
            Func<JObject, Tuple<List<Cut>, Operation>> cutExtractor = (json) =>
            {
                var result = new List<Cut>();
                Operation nextPageOperation = null;
                try
                {
                    var cutsTokens = (JArray)json["results"]["cuts"]["data"];

                    foreach (var cutToken in cutsTokens.Children())
                    {
                        result.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)cutToken));
                    }

                    if (json["results"]["cuts"]["hasMore"] != null)
                    {
                        var hasMore = json["results"]["cuts"]["hasMore"].Value<bool>();
                        if (hasMore)
                        {
                            nextPageOperation = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                return Tuple.Create(result, nextPageOperation);
            };

            var response = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation, action: cutExtractor);

            var actualResponse = new MoviesResponse(response.Query, response.Value);

            return actualResponse;
        }

        public async Task<MoviesResponse> GetShowcaseMoviesAsync()
        {
            // The showcase list uses the operation under the "showcaseMovies" key and is read with
            // the same cut extractor.
            var operation = GetOperation("showcaseMovies");

            Func<JObject, Tuple<List<Cut>, Operation>> cutExtractor = (json) =>
            {
                var result = new List<Cut>();
                Operation nextPageOperation = null;
                try
                {
                    var cutsTokens = (JArray)json["results"]["cuts"]["data"];

                    foreach (var cutToken in cutsTokens.Children())
                    {
                        result.Add(ObjectFactory.DeserializeJObject<Cut>((JObject)cutToken));
                    }

                    if (json["results"]["cuts"]["hasMore"] != null)
                    {
                        var hasMore = json["results"]["cuts"]["hasMore"].Value<bool>();
                        if (hasMore)
                        {
                            nextPageOperation = json["results"]["cuts"]["operations"]["nextPage"].ToObject<Operation>();
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                return Tuple.Create(result, nextPageOperation);
            };

            var response = await ProcessRequest<Tuple<List<Cut>, Operation>>(operation, action: cutExtractor);

            var actualResponse = new MoviesResponse(response.Query, response.Value);

            return actualResponse;
        }

        public async Task<ActivityResponse> GetActivityAsync(UserCard userCard)
        {
            // The operation is looked up among the card's own operations, so the URL targets the
            // activity of the accounts that user follows, keyed "followeeActivity".
            var operation = GetOperation("followeeActivity", userCard.Operations);

            var response = await GetActivityAsync(operation);

            return response;
        }

        public async Task<ActivityResponse> GetUserActivityAsync(UserCard userCard)
        {
            // Same flow as GetActivityAsync(UserCard), but it uses the card's "activity" operation
            // for the user's own activity.
            var operation = GetOperation("activity", userCard.Operations);

            var response = await GetActivityAsync(operation);

            return response;
        }
        #endregion
    }
}
