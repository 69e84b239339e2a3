/*
 * Looks up a string for a culture through a ResourceManager and caches the ResourceSet for each
 * culture. On a miss it retries with the parent culture up to the invariant culture, where a miss
 * returns null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using velneNex.Umbrella.Services.Diagnostics;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Localization
{
	class ResourceManagerDecorator
	{
		public ResourceManager Manager { get; private set; }

		public IDictionary<CultureInfo, ResourceSet> ResourceSets { get; private set; }

		public ResourceManagerDecorator(string name, Assembly assembly)
			: this(new ResourceManager(name, assembly))
		{
		}

		public ResourceManagerDecorator(ResourceManager manager)
		{
			this.Manager = manager;
			this.ResourceSets = new Dictionary<CultureInfo, ResourceSet>();
		}

		public string GetString(CultureInfo info, string name)
		{
			// Each culture's set is loaded once, with creation allowed and parent cultures tried
			// by the manager. Later calls reuse the cached set.
			var resources = this.ResourceSets.FindOrCreate(info, () => this.Manager.GetResourceSet(info, true, true));

			var localString = resources.GetString(name);
			if (localString != null)
			{
				return localString;
			}

			if (ReferenceEquals(info, CultureInfo.InvariantCulture))
			{
				return null;
			}

			return GetString(info.Parent, name);
		}
	}
}
