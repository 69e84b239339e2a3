/*
 * Handles version 2.0 launch URIs by dispatching on three parts: the URI scheme plus a two-segment
 * path read as action and noun. The first registered handler whose scheme, action and noun all
 * match, ignoring case, receives the parsed query and builds the page URI.
 */
namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Nokia.Maps.Services;

    /// <summary>
    /// Protocol processor implementation for version 2.0.
    /// </summary>
    internal class V20ProtocolProcessor : ProtocolProcessorBase
    {
        /// <summary>
        /// The available action handlers
        /// </summary>
        private readonly List<IActionNounUriHandler> actionHandlers;

        /// <summary>
        /// Initializes a new instance of the <see cref="V20ProtocolProcessor" /> class.
        /// </summary>
        public V20ProtocolProcessor()
        {
            // Order matters only when two handlers share scheme, action and noun, because
            // FirstOrDefault takes the first one.
            this.actionHandlers = new List<IActionNounUriHandler>()
            {
                new V20ShowMapProtocolHandler(),
                new V20ShowPinProtocolHandler(),
                new V20ExplorePlacesProtocolHandler(),
                new V20SearchPlacesProtocolHandler(),
                new V20DirectionsProtocolHandler(),
                new V20WalkGuidanceProtocolHandler(),
                new V20PlacesDetailsProtocolHandler()
            };
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public override string Version
        {
            get { return "v2.0"; }
        }

        /// <summary>
        /// Gets a Uri suitable for mapping based on the specified protocol URI.
        /// </summary>
        /// <param name="uri">A ProtocolUri with the protocol specification for this data</param>
        /// <returns>
        /// A new Uri suitable for mapping - relative to the MIDlet application
        /// </returns>
        /// <exception cref="System.ArgumentNullException">uri</exception>
        public override Uri Handle(Uri uri)
        {
            if (uri == default(Uri))
            {
                // Unlike the 1.0 processor, a null URI throws here instead of returning null.
                throw new ArgumentNullException("uri");
            }

            // Parse the incoming URI, extracting the main URI and query components.
            var scheme = uri.Scheme; //explore-places
            // Empty segments are dropped, so /show/map and /show//map/ both give [show, map]. One
            // segment or three segments return null.
            var path = uri.AbsolutePath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (path.Length != 2 || string.IsNullOrEmpty(path[0]) || string.IsNullOrEmpty(path[1]))
            {
                return null;
            }

            var action = path[0];
            var noun = path[1];

            IActionNounUriHandler handler = this.actionHandlers.FirstOrDefault(x => x.Scheme.Equals(scheme, StringComparison.OrdinalIgnoreCase)
                && x.Action.Equals(action, StringComparison.OrdinalIgnoreCase) && x.Noun.Equals(noun, StringComparison.OrdinalIgnoreCase));

            // Returns null when no handler matches, which the resolver treats like any other
            // unmapped URI.
            if (handler == null)
            {
                return null;
            }

            return handler.Handle(uri.ParseQueryString());
        }
    }
}
