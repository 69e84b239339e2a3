/*
 * Handles version 2.1 launch URIs with the same scheme, action and noun dispatch as 2.0, but reads
 * its handlers through an overridable property. Subclasses swap the handler set by overriding
 * ActionHandlers while reusing Handle unchanged.
 */
namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Nokia.Maps.Services;

    /// <summary>
    /// Protocol processor implementation for version 2.1.
    /// </summary>
    internal class V21ProtocolProcessor : ProtocolProcessorBase
    {
        /// <summary>
        /// The available action handlers
        /// </summary>
        private readonly List<IActionNounUriHandler> actionHandlers;

        public V21ProtocolProcessor()
        {
            // Holds only the place details handler, so other 2.0 actions are not recognised under
            // this version.
            this.actionHandlers = new List<IActionNounUriHandler>()
            {
                new V21PlacesDetailsProtocolHandler()
            };
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public override string Version
        {
            get { return "v2.1"; }
        }

        /// <summary>
        /// Gets the action handlers.
        /// </summary>
        /// <value>
        /// The action handlers.
        /// </value>
        protected virtual IList<IActionNounUriHandler> ActionHandlers
        {
            // Handle always reads this property, never the field, so an override fully replaces
            // this version's handler list.
            get { return this.actionHandlers; }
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
            // A null URI throws. The resolver never passes one, because it builds the URI before
            // choosing a processor.
            if (uri == default(Uri))
            {
                throw new ArgumentNullException("uri");
            }

            // Parse the incoming URI, extracting the main URI and query components.
            var scheme = uri.Scheme; //explore-places
            // The path must split into exactly two non-empty segments, action then noun. For
            // example, /show/details gives action show and noun details.
            var path = uri.AbsolutePath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (path.Length != 2 || string.IsNullOrEmpty(path[0]) || string.IsNullOrEmpty(path[1]))
            {
                return null;
            }

            var action = path[0];
            var noun = path[1];

            IActionNounUriHandler handler
                = this.ActionHandlers.FirstOrDefault(x => x.Scheme.Equals(scheme, StringComparison.OrdinalIgnoreCase)
                    && x.Action.Equals(action, StringComparison.OrdinalIgnoreCase) && x.Noun.Equals(noun, StringComparison.OrdinalIgnoreCase));

            if (handler == null)
            {
                return null;
            }

            // Returns null when nothing matches, which the resolver turns into the plain map page.
            return handler.Handle(uri.ParseQueryString());
        }
    }
}
