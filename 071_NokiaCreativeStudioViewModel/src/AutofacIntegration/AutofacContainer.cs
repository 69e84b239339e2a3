/*
 * Holds the container built by AutofacBootsrapper. Bootstrap must run before Resolve, because
 * Instance is null until then.
 */
using Autofac;

namespace Nokia.CreativeStudio.ViewModel.AutofacIntegration
{
	public class AutofacContainer
	{
		public IContainer Instance { get; private set; }

		public void Bootstrap()
		{
			this.Instance = AutofacBootsrapper.Bootstrap();
		}

		public T Resolve<T>()
		{
			return this.Instance.Resolve<T>();
		}
	}
}
