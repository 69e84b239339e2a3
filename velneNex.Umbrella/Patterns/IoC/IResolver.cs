using System;

namespace velneNex.Umbrella.Patterns.IoC
{
	/// <summary>
	/// Builds the services the container has no registration for; null when it does not know the
	/// type.
	/// </summary>
	public interface IResolver
	{
		object TryResolve(Type type, string name, Container context);
	}
}
