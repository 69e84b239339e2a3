/*
 * Maps an explore-maps show/map launch onto the map page with the pin turned off, turning a
 * viewport value into a bounding box.
 */
namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    using System;
    using System.Collections.Generic;
    using Nokia.Maps.Services;

    /// <summary>
    /// Map show action handler.
    /// </summary>
    public class V20ShowMapProtocolHandler : IActionNounUriHandler
    {
        private const string ViewPortKey = "viewport";

        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <value>
        /// The schema.
        /// </value>
        public string Scheme
        {
            get { return "explore-maps"; }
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
            get { return "map"; }
        }

        /// <summary>
        /// Handles the specified query params.
        /// </summary>
        /// <param name="queryParams">The query params.</param>
        /// <returns></returns>
        public Uri Handle(Dictionary<string, string> queryParams)
        {
            // Look for each of the supported parameters and move them 
            // into the outputQuery.
            var outputQuery = queryParams;
            // With a viewport present, every other query value is dropped and only boundingbox is
            // kept. Without one, the incoming dictionary itself is extended and forwarded with all
            // its values.
            if (queryParams.ContainsKey(ViewPortKey))
            {
                outputQuery = new Dictionary<string, string>()
                {
                    {"boundingbox", queryParams[ViewPortKey]}
                };
            }

            // bool.ToString gives False, so the map page receives showPin=False. Example:
            // viewport=v with zoom=3 yields only boundingbox=v and showPin=False.
            outputQuery.Add("showPin", false.ToString());

            // Construct and return a MIDlet URI with the desired page and query string.
            return (new Uri("/Map", UriKind.Relative)).FormatQueryString(outputQuery);
        }
    }
}
