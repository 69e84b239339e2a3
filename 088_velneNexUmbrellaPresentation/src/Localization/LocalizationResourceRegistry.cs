using System.Collections.Generic;
using System.Linq;
using System.Resources;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Diagnostics;

namespace velneNex.Umbrella.Presentation.Localization
{
	public class LocalizationResourceRegistry: ILocalizationResourceRegistry
	{
		public const string FallBackPrefixName = "SharedResources";

		public ICultureProvider CultureProvider { get; private set; }

		private IDictionary<string, List<ResourceManagerDecorator>> values = new Dictionary<string, List<ResourceManagerDecorator>>();
		
		public LocalizationResourceRegistry(ICultureProvider cultureProvider)
		{
			this.CultureProvider = cultureProvider;
		}

		public void Register(string prefix, ResourceManager manager)
		{
			// Several managers can share one prefix; they are searched in the order they were
			// registered.
			var managerDecorators = values.FindOrCreate(prefix, () => new List<ResourceManagerDecorator>());

			managerDecorators.Add(new ResourceManagerDecorator(manager));
		}
		
		public string GetString(string prefix, string resourceName)
		{
			return this.GetString(prefix, resourceName, CultureProvider.Current);
		}

		public string GetString(string prefix, string resourceName, CultureInfoDecorator cultureInfo)
		{
			// An empty or unknown prefix goes straight to the shared resources.
			if (!prefix.HasValue() || !values.ContainsKey(prefix))
			{
				return this.GetResourceString(FallBackPrefixName, resourceName, cultureInfo);
			}

			return this.GetResourceString(prefix, resourceName, cultureInfo);
		}

		private string GetResourceString(string prefix, string resourceName, CultureInfoDecorator cultureInfo)
		{
			var managerDecorators = this.values.GetValueOrDefault(prefix);
			if (managerDecorators == null)
			{
				// Returned only when the shared prefix itself has no managers registered.
				return "--- ERROR ---";
			}

			// The first non-null value wins. Each manager already tries parent cultures before the
			// next manager is asked.
			var result = managerDecorators
							.Select(manager => manager.GetString(cultureInfo.CultureInfo, resourceName))
							.FirstOrDefault(value => value != null);

			if (result != null)
			{
				return result;
			}

			// If we don't find it, and the prefix is not the fallback one, we search in the fallback prefix instead.
			// If we did not find it in the fallback prefix also, then we return a null value for the caller to process.
			if (prefix != FallBackPrefixName)
			{
				return GetResourceString(FallBackPrefixName, resourceName, cultureInfo);
			}

			return null;
		}
	}
}
