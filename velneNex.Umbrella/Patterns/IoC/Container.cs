using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Patterns.IoC
{
	/// <summary>
	/// The app's services by type: an instance, or a factory run once on first use; a type with
	/// no registration is asked of the resolvers in the order they were added.
	/// </summary>
	public class Container : ServiceLocatorImplBase, Microsoft.Practices.ServiceLocation.IServiceLocator
	{
		private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
		private readonly Dictionary<Type, Func<Container, object>> _factories = new Dictionary<Type, Func<Container, object>>();
		private readonly List<IResolver> _resolvers = new List<IResolver>();

		public void Register<T>(T instance)
		{
			lock (_instances)
			{
				_factories.Remove(typeof(T));
				_instances[typeof(T)] = instance;
			}
		}

		public void Register<T>(Func<Container, T> factory)
		{
			lock (_instances)
			{
				_instances.Remove(typeof(T));
				_factories[typeof(T)] = c => factory(c);
			}
		}

		public void AddResolver(IResolver resolver)
		{
			lock (_instances)
			{
				_resolvers.Add(resolver);
			}
		}

		public T Resolve<T>()
		{
			return (T)Resolve(typeof(T), null);
		}

		private object Resolve(Type type, string name)
		{
			lock (_instances)
			{
				object instance;
				if (name == null && _instances.TryGetValue(type, out instance))
				{
					return instance;
				}

				Func<Container, object> factory;
				if (name == null && _factories.TryGetValue(type, out factory))
				{
					instance = factory(this);
					_factories.Remove(type);
					_instances[type] = instance;
					return instance;
				}

				foreach (var resolver in _resolvers)
				{
					instance = resolver.TryResolve(type, name, this);
					if (instance != null)
					{
						return instance;
					}
				}
			}

			throw new InvalidOperationException("No service is registered for " + type.FullName + (name == null ? "" : " named " + name));
		}

		protected override object DoGetInstance(Type serviceType, string key)
		{
			return Resolve(serviceType, key);
		}

		protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
		{
			return new[] { Resolve(serviceType, null) };
		}
	}
}
