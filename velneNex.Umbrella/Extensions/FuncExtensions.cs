using System;
using System.Collections.Generic;

namespace velneNex.Umbrella.Extensions
{
	public static class FuncExtensions
	{
		/// <summary>
		/// The function, run once; later calls give its first result.
		/// </summary>
		public static Func<TResult> AsMemoized<TResult>(this Func<TResult> function)
		{
			var done = false;
			var result = default(TResult);
			return () =>
			{
				if (!done)
				{
					result = function();
					done = true;
				}
				return result;
			};
		}

		/// <summary>
		/// The function, run once per argument under a lock; later calls with the same argument
		/// give its first result.
		/// </summary>
		public static Func<TArg, TResult> AsLockedMemoized<TArg, TResult>(this Func<TArg, TResult> function)
		{
			var results = new Dictionary<TArg, TResult>();
			return arg =>
			{
				lock (results)
				{
					return results.FindOrCreate(arg, () => function(arg));
				}
			};
		}

		public static Func<TArg1, TArg2, TResult> AsLockedMemoized<TArg1, TArg2, TResult>(this Func<TArg1, TArg2, TResult> function)
		{
			var memoized = AsLockedMemoized<System.Tuple<TArg1, TArg2>, TResult>(args => function(args.Item1, args.Item2));
			return (arg1, arg2) => memoized(System.Tuple.Create(arg1, arg2));
		}

		/// <summary>
		/// The function, run once per argument; later calls with the same argument give its first
		/// result.
		/// </summary>
		public static Func<TArg, TResult> AsMemoized<TArg, TResult>(this Func<TArg, TResult> function)
		{
			return function.AsLockedMemoized();
		}
	}
}
