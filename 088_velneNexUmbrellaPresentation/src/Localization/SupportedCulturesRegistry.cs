/*
 * Keeps the cultures an application supports in an observable collection, so bound views see
 * changes, and chooses a fallback culture. The string-code and CultureInfo extension overloads
 * wrap their input in a CultureInfoDecorator and pass it to the registry's instance methods.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using velneNex.Umbrella.Extensions;

#pragma warning disable 1591

namespace velneNex.Umbrella.Presentation.Localization
{
	public class SupportedCulturesRegistry : ObservableCollection<CultureInfoDecorator>, ISupportedCulturesRegistry
	{
		/// <summary>
		/// Stays null until RegisterFallback runs, and the Fallback getter then supplies another
		/// culture.
		/// </summary>
		private CultureInfoDecorator fallback;
		
		public void Register(CultureInfoDecorator cultureInfo)
		{
			this.AddDistinct(cultureInfo);
		}
		
		public void RegisterFallback(CultureInfoDecorator cultureInfo)
		{
			this.fallback = cultureInfo;
			this.Register(cultureInfo);
		}
		
		public bool IsSupported(CultureInfoDecorator cultureInfo)
		{
			return this.Contains(cultureInfo);
		}
		
		public CultureInfoDecorator Fallback
		{
			get
			{
				// Resolves in order: the explicit fallback, then the first registered culture,
				// then the invariant culture. An empty registry still yields a value.
				return this.fallback ?? this.FirstOrDefault() ?? CultureInfoDecorator.InvariantCulture;
			}
		}
	}

	public static class SupportedCulturesRegistryExtensions
	{
		public static void Register(this ISupportedCulturesRegistry registry, string cultureCode)
		{
			// new CultureInfo throws for a null or unknown culture code, before anything is
			// registered.
			registry.Register(new CultureInfoDecorator(new CultureInfo(cultureCode)));
		}
		
		public static void RegisterFallback(this ISupportedCulturesRegistry registry, string cultureCode)
		{
			registry.RegisterFallback(new CultureInfoDecorator(new CultureInfo(cultureCode)));
		}
		
		public static bool IsSupported(this ISupportedCulturesRegistry registry, CultureInfo cultureInfo)
		{
			return registry.IsSupported(new CultureInfoDecorator(cultureInfo));
		}
	}
}
