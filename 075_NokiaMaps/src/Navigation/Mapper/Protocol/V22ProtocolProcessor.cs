namespace Nokia.Maps.Navigation.Mapper.Protocol
{
    using System;
    using System.Collections.Generic;
    using Nokia.Maps.Services;

    /// <summary>
    /// Protocol processor implementation for version 2.2.
    /// </summary>
    internal class V22ProtocolProcessor : V21ProtocolProcessor
    {
        /// <summary>
        /// The available action handlers
        /// </summary>
        private readonly List<IActionNounUriHandler> actionHandlers;

        public V22ProtocolProcessor()
        {
            this.actionHandlers = new List<IActionNounUriHandler>()
            {
                new V21PlacesDetailsProtocolHandler(),
                new V22ExplorePlacesProtocolHandler()
            };
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public override string Version
        {
            get { return "v2.2"; }
        }

        /// <summary>
        /// Gets the action handlers.
        /// </summary>
        /// <value>
        /// The action handlers.
        /// </value>
        protected override IList<IActionNounUriHandler> ActionHandlers
        {
            get { return this.actionHandlers; }
        }
    }
}
