using System;

namespace velneNex.Umbrella
{
	public static class Lazy
	{
		/// <summary>
		/// The field's value, made by the factory and kept in the field on first use.
		/// </summary>
		public static T Get<T>(ref T field, Func<T> factory)
		{
			if (field == null)
			{
				field = factory();
			}
			return field;
		}
	}
}
