using System;
using System.Collections;

namespace velneNex.Umbrella.Extensions
{
	/// <summary>
	/// Compares a sequence with another, item by item.
	/// </summary>
	public class EnumerableEqualityPoint
	{
		private readonly IEnumerable _source;

		public EnumerableEqualityPoint(IEnumerable source)
		{
			_source = source;
		}

		/// <summary>
		/// True when both have as many items and each pair is equal by the comparer.
		/// </summary>
		public bool Equal(IEnumerable other, Func<object, object, bool> comparer)
		{
			var left = _source.GetEnumerator();
			var right = other.GetEnumerator();
			while (true)
			{
				var hasLeft = left.MoveNext();
				if (hasLeft != right.MoveNext())
				{
					return false;
				}
				if (!hasLeft)
				{
					return true;
				}
				if (!comparer(left.Current, right.Current))
				{
					return false;
				}
			}
		}
	}
}
