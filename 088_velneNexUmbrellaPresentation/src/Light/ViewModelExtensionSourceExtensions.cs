/*
 * Stores a memoized wrapper of a function in the view model's volatile store under the given name,
 * creating it on the first call and invoking it on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using velneNex.Umbrella.Extensions;
namespace velneNex.Umbrella.Presentation.Light
{
	public static class ViewModelExtensionSourceExtensions
	{
		public static TResult MemoizedFunctionProperty<TResult>(this IViewModelExtensionSource viewModel, string name, Func<TResult> source)
		{
			return viewModel.VolatileStore.Lock.Write((IDictionary<string, object> d) => {
				Func<TResult> func = d.GetValueOrDefault(name) as Func<TResult>;
				// A missing entry, or one that is not a Func<TResult>, gives null here and is
				// replaced by a new wrapper. Once an entry exists, later calls ignore their source
				// argument.
				if (func == null)
				{
					func = source.AsMemoized();
					d[name] = func;
				}
				return func.Invoke();
			});
		}
	}
}
