using System;

namespace velneNex.Umbrella.Extensions
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// The selector's result, or the default value when the source is null.
		/// </summary>
		public static TResult SelectOrDefault<T, TResult>(this T source, Func<T, TResult> selector, TResult defaultValue = default(TResult)) where T : class
		{
			return source == null ? defaultValue : selector(source);
		}

		public static TResult SelectOrDefault<T, TResult>(this T? source, Func<T?, TResult> selector, TResult defaultValue = default(TResult)) where T : struct
		{
			return source.HasValue ? selector(source) : defaultValue;
		}

		/// <summary>
		/// Runs the action on the source when it is not null.
		/// </summary>
		public static void Maybe<T>(this T source, Action<T> action) where T : class
		{
			if (source != null)
			{
				action(source);
			}
		}

		/// <summary>
		/// Runs the action on the source when it is a T.
		/// </summary>
		public static void Maybe<T>(this object source, Action<T> action) where T : class
		{
			var value = source as T;
			if (value != null)
			{
				action(value);
			}
		}

		public static bool IsNull(this object source)
		{
			return source == null;
		}

		public static ReflectionPoint Reflection(this object source)
		{
			return new ReflectionPoint(source);
		}
	}
}
