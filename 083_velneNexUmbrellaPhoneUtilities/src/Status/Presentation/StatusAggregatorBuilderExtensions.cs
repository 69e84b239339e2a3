/*
 * Fluent helpers that fill an IStatusAggregatorBuilder with error-display rules. Each one changes
 * the builder and returns the same instance, so calls chain inside the delegate given to
 * StatusAggregatorViewModel.AddBehavior, which copies the result onto the view model.
 */
using System;

namespace velneNex.Umbrella.Phone.Utilities.Status.Presentation
{
    public static class StatusAggregatorBuilderExtensions
    {
        public static IStatusAggregatorBuilder MessageBoxOnError<T>(this IStatusAggregatorBuilder builder, Func<T, bool> selector, string title, string message) where T : Exception
        {
            // The rule yields text only for an exception of type T that the selector accepts.
            // Otherwise it yields null, so the view model moves on to the next rule or to the
            // generic text.
            builder.ErrorActions.Add(e => e is T && selector((T)e) ? new ErrorMessageText {Title = title, Message = message} : null);
            
            return builder;
        }

        public static IStatusAggregatorBuilder GenericMessageBoxOnError(this IStatusAggregatorBuilder builder, string title, string message)
        {
            builder.GenericMessage = new ErrorMessageText { Title = title, Message = message };

            return builder;
        }

        public static IStatusAggregatorBuilder IgnoreException<T>(this IStatusAggregatorBuilder builder) where T : Exception
        {
            builder.NoMessageBoxExceptions.Add(typeof(T));

            return builder;
        }

        public static IStatusAggregatorBuilder DefaultErrorDisplayWindow(this IStatusAggregatorBuilder builder, TimeSpan window)
        {
            builder.DefaultErrorDisplayWindow = window;

            return builder;
        }
    }
}
