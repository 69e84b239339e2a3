/*
 * Coordinator that adds no coordination: Observe just invokes the factory and returns its
 * observable.
 */
using System;

using velneNex.Umbrella.Validation;

namespace velneNex.Umbrella.Web.Query.Cache
{
    public class PassThroughQueryCoordinator : IQueryCoordinator
    {
        IObservable<T> IQueryCoordinator.Observe<T>(IQuery sourceQuery, Func<IObservable<T>> source)
        {
            return source.Invoke();
        }
    }
}
