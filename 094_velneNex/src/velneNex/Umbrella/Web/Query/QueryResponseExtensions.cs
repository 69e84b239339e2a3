/*
 * Deserializes response bodies with the ISerializer taken from a service locator, timing each call
 * under "Deserialization".
 */
using System;
using System.Reactive.Linq;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Patterns.Serialization;
using velneNex.Umbrella.Services.Diagnostics;

namespace velneNex.Umbrella.Web.Query
{
    public static class QueryResponseExtensions
    {
        public static IObservable<T> Deserialize<T>(this IObservable<QueryResponse> source)
        {
            // An IQuery source supplies its builder's locator; any other source falls back to
            // ServiceLocator.Current.
            var sl = source is IServiceLocatorProvider
                         ? ((IServiceLocatorProvider)source).ServiceLocator
                         : ServiceLocator.Current;
            // The serializer is resolved once, when Deserialize is called, not for each response.
            var deserializer = sl.GetInstance<ISerializer>();
            return source.Select(response =>
            {
                using (Performance.Measure("Deserialization"))
                {
                    return deserializer.Deserialize<T>(response.Stream);
                }
            });
        }

        public static T Deserialize<T>(this QueryResponse queryResponse)
        {
            var sl = ServiceLocator.Current;
            var deserializer = sl.GetInstance<ISerializer>();
            
            using (Performance.Measure("Deserialization"))
            {
                return deserializer.Deserialize<T>(queryResponse.Stream);
            }
        }

        /// <summary>
        /// The resulting entity keeps the query, so subscribers can reach it alongside the
        /// deserialized value.
        /// </summary>
        public static IQueryEntity<T> ToEntity<T>(this IQuery source) where T : class
        {
            return source.Deserialize<T>().AsQueryEntity(source);
        }
    }
}
