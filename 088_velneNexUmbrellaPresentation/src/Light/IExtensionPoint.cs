using System;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// A set of extension methods bound to the value they extend.
	/// </summary>
	public interface IExtensionPoint
	{
		Type ExtendedType { get; }
		object ExtendedValue { get; }
	}
}
