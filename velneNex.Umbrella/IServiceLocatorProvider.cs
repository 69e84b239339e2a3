using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella
{
	/// <summary>
	/// An object that carries the service locator its work resolves from.
	/// </summary>
	public interface IServiceLocatorProvider
	{
		IServiceLocator ServiceLocator { get; }
	}
}
