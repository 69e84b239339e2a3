using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella
{
	/// <summary>
	/// An object whose services come from the locator set on it; setting it completes the object.
	/// </summary>
	public abstract class Injectable
	{
		private IServiceLocator _serviceLocator;

		public virtual IServiceLocator ServiceLocator
		{
			get { return _serviceLocator; }
			set
			{
				_serviceLocator = value;
				OnInjected();
			}
		}

		protected virtual void OnInjected()
		{
		}
	}
}
