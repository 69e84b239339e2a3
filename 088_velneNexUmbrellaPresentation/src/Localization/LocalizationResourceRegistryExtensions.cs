/*
 * Registers one ResourceManager for each compiled resource in an assembly, skipping .g.resources
 * entries. Each manager is filed under the last dot-separated segment of its base name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Diagnostics;

namespace velneNex.Umbrella.Presentation.Localization
{
	public static class LocalizationResourceRegistryExtensions
	{
		public static void Register(this ILocalizationResourceRegistry registry, Assembly assembly)
		{
			using (Performance.Measure("LocalisationResource.Register(" + assembly.FullName + ")"))
			{
				var names = assembly
					.GetManifestResourceNames()
					.Where(name => name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase) && !name.EndsWith(".g.resources", StringComparison.OrdinalIgnoreCase))
					.Select(name => name.TrimEnd(".resources", StringComparison.OrdinalIgnoreCase));

				names
					.ForEach(name =>
					{
						var manager = new ResourceManager(name, assembly);
						// Example: "App.Texts.Strings.resources" gives the base name
						// "App.Texts.Strings" and the prefix "Strings". The same prefix from
						// another assembly joins the same list.
						var prefix = name.Split('.').Last();

						registry.Register(prefix, manager);
					});
			}
		}
	}
}
