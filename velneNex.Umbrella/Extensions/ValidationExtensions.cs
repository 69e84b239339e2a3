using velneNex.Umbrella.Validation;

namespace velneNex.Umbrella.Extensions
{
	public static class ValidationExtensions
	{
		public static ValidationPoint<T> Validation<T>(this T value)
		{
			return new ValidationPoint<T>(value);
		}
	}
}
