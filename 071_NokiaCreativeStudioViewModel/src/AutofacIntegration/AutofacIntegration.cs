/*
 * Fills the writable properties of an object that Autofac did not build, using services from the
 * container of the current Application when that Application implements IAutofacContainerProvider.
 */
using Autofac;
using System.Reflection;
using System.Windows;

namespace Nokia.CreativeStudio.ViewModel.AutofacIntegration
{
	public class AutofacIntegration
	{
		public static void InjectPropertiesInto(object injectee)
		{
			InjectProperties(injectee);
		}

		private static void InjectProperties(object injectee)
		{
			var injecteeTypeInfo = injectee.GetType().GetTypeInfo();
			// DeclaredProperties covers only properties declared on the runtime type itself, not
			// inherited ones.
			var propertyInfos = injecteeTypeInfo.DeclaredProperties;

			foreach (var propertyInfo in propertyInfos)
			{
				if (propertyInfo.CanWrite)
				{
					ResolveAndInjectProperty(injectee, propertyInfo);
				}
			}
		}

		private static void ResolveAndInjectProperty(object injectee, PropertyInfo propertyInfo)
		{
			var appProvider = Application.Current as IAutofacContainerProvider;
			// A property whose type is unregistered keeps its current value, and so does every
			// property when the app provides no container.
			if (appProvider != null && appProvider.AutofacContainer.Instance.IsRegistered(propertyInfo.PropertyType))
			{
				var buildInService = appProvider.AutofacContainer.Instance.Resolve(propertyInfo.PropertyType);

				if (buildInService != null)
				{
					propertyInfo.SetValue(injectee, buildInService);
				}
			}
		}
	}
}
