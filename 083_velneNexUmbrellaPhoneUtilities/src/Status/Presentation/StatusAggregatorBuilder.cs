/*
 * Holds the settings for building a status aggregator: exception-to-message mappings, exception
 * types kept out of message boxes, a generic message, and an error display window that defaults to
 * 45 seconds.
 */
using System;
using System.Collections.Generic;

using velneNex.Umbrella.Phone.Utilities.Status;

namespace velneNex.Umbrella.Phone.Utilities.Status.Presentation
{
    public class StatusAggregatorBuilder : IStatusAggregatorBuilder
    {
        public StatusAggregatorBuilder()
        {
            // Both collections start empty, and callers can fill them but not replace them.
            ErrorActions = new List<Func<Exception, ErrorMessageText>>();
            NoMessageBoxExceptions = new List<Type>();
            DefaultErrorDisplayWindow = TimeSpan.FromSeconds(45);
        }

        public ICollection<Func<Exception, ErrorMessageText>> ErrorActions { get; private set; }

        public ICollection<Type> NoMessageBoxExceptions { get; private set; }

        public ErrorMessageText GenericMessage { get; set; }

        public TimeSpan DefaultErrorDisplayWindow { get; set; }
    }
}
