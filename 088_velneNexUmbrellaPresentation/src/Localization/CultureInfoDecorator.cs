/*
 * Wraps a CultureInfo with upper-cased language and culture codes; for example, fr-CA gives
 * Language "FR" and Culture "FR-CA". Equality and hashing use only the wrapped culture's name.
 */
using System;
using System.Globalization;

namespace velneNex.Umbrella.Presentation.Localization
{
	public class CultureInfoDecorator
	{
		/// <summary>
		/// Shared instance that GetNearest results are compared against to detect the invariant
		/// culture.
		/// </summary>
		private static readonly CultureInfoDecorator invariantCulture = new CultureInfoDecorator(CultureInfo.InvariantCulture);

		public static CultureInfoDecorator InvariantCulture
		{
			get { return CultureInfoDecorator.invariantCulture; }
		}

		public CultureInfoDecorator(CultureInfo cultureInfo)
		{
			this.CultureInfo = cultureInfo;

			this.Language = cultureInfo.TwoLetterISOLanguageName.ToUpperInvariant();
			this.Culture = cultureInfo.Name.ToUpperInvariant();
		}

		public CultureInfo CultureInfo { get; private set; }

		public string Language { get; private set; }

		public string Culture { get; private set; }

		public override bool Equals(object obj)
		{
			var cultureInfo = obj as CultureInfoDecorator;
			return cultureInfo != null && cultureInfo.CultureInfo.Name == this.CultureInfo.Name;
		}

		public override int GetHashCode()
		{
			return this.CultureInfo.Name.GetHashCode();
		}
	}
}
