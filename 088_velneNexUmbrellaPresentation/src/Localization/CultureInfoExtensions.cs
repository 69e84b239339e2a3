/*
 * Picks the supported culture closest to a requested one. It tries an exact name first, then the
 * same two-letter language, then repeats the search for the parent culture. The chain ends at the
 * invariant culture, which the registry overload replaces with the registry's fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace velneNex.Umbrella.Presentation.Localization
{
	public static partial class CultureInfoExtensions
	{
		public static CultureInfoDecorator GetNearest(this IEnumerable<CultureInfoDecorator> decorators, CultureInfo cultureInfo)
		{
			if (cultureInfo.Equals(CultureInfo.InvariantCulture))
			{
				return new CultureInfoDecorator(cultureInfo);
			}

			var perfectMatch = decorators.FirstOrDefault(info => cultureInfo.Name == info.CultureInfo.Name);
			if (perfectMatch != null)
			{
				return perfectMatch;
			}

			// Example: with only fr-FR supported, a request for fr-CA matches here on the language
			// "fr".
			var sameLanguage = decorators.FirstOrDefault(info => cultureInfo.TwoLetterISOLanguageName == info.CultureInfo.TwoLetterISOLanguageName);
			if (sameLanguage != null)
			{
				return sameLanguage;
			}

			return decorators.GetNearest(cultureInfo.Parent);
		}

		public static CultureInfoDecorator GetNearest(this ISupportedCulturesRegistry registry, CultureInfoDecorator current)
		{
			var value = ((IEnumerable<CultureInfoDecorator>)registry).GetNearest(current.CultureInfo);

			return value.Equals(CultureInfoDecorator.InvariantCulture)
					? registry.Fallback
					: value;
		}
	}
}
