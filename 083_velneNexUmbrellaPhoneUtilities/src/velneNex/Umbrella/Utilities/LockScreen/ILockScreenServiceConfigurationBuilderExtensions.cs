/*
 * Adds a fluent builder step that registers a PhoneSettingsIntegrationExtension built from the
 * given navigation controller and URI provider. It then returns the same builder so configuration
 * calls can be chained.
 */
using System;
using velneNex.Umbrella.Presentation.Navigation;

namespace velneNex.Umbrella.Utilities.LockScreen
{
	public static class ILockScreenServiceConfigurationBuilderExtensions
	{
		public static ILockScreenServiceConfigurationBuilder ConfigureImageWhenLaunchedFromPhoneSettings<TPage>(this ILockScreenServiceConfigurationBuilder configurationBuilder,
		                                                                                                        INavigationController<TPage> navigationController, Func<IAsyncValue<Uri>> uriProvider)
		{
			var lockScreenSettingsIntegrationExtension = new PhoneSettingsIntegrationExtension<TPage>(uriProvider, navigationController);

			configurationBuilder.RegisterExtension(lockScreenSettingsIntegrationExtension);

			return configurationBuilder;
		}
	}
}
