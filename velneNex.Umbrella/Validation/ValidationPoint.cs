using System;

namespace velneNex.Umbrella.Validation
{
	/// <summary>
	/// Checks on an argument's value, each throwing when it fails.
	/// </summary>
	public class ValidationPoint<T>
	{
		public ValidationPoint(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }

		public ValidationPoint<T> NotNull(string name)
		{
			if (Value == null)
			{
				throw new ArgumentNullException(name);
			}
			return this;
		}
	}
}
