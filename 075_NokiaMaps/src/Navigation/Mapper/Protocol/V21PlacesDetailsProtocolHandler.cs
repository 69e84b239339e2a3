/*
 * Maps a places show/details launch onto the place details page, renaming the building and space
 * identifiers to the page's own query keys.
 */
namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    using System;
    using System.Collections.Generic;
    using Nokia.Maps.Services;

    /// <summary>
    /// Places details show action handler.
    /// </summary>
    internal class V21PlacesDetailsProtocolHandler : IActionNounUriHandler
    {
        private const string BuildingId = "buildingId";
        private const string SpaceId = "spaceId";

        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <value>
        /// The schema.
        /// </value>
        public string Scheme
        {
            get { return "places"; }
        }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public string Action
        {
            get { return "show"; }
        }

        /// <summary>
        /// Gets the noun.
        /// </summary>
        /// <value>
        /// The noun.
        /// </value>
        public string Noun
        {
            get { return "details"; }
        }

        /// <summary>
        /// Handles the specified query params.
        /// </summary>
        /// <param name="queryParams">The query params.</param>
        /// <returns></returns>
        public Uri Handle(Dictionary<string, string> queryParams)
        {
            // Only these two values are forwarded; everything else in the incoming query is
            // discarded.
            Dictionary<string, string> outputQuery = new Dictionary<string, string>();
            if (queryParams.ContainsKey(BuildingId))
            {
                // Example: buildingId=b and spaceId=s become placeBid=b and placeSid=s.
                outputQuery.Add("placeBid", queryParams[BuildingId]);
                // A spaceId counts only alongside a buildingId. Without a buildingId, the details
                // page opens with an empty query.
                if (queryParams.ContainsKey(SpaceId))
                {
                    outputQuery.Add("placeSid", queryParams[SpaceId]);
                }
            }

            return (new Uri("/PlaceDetails", UriKind.Relative)).FormatQueryString(outputQuery);
        }
    }
}
