using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;
using Microsoft.Phone.Info;

namespace com.quavizo
{
	/// <summary>
	/// Determines the current phone language from the culture name,
	/// which is a two-letter language code optionally followed by a region.
	/// </summary>
	internal class DeviceLanguage
	{
		public static PhoneLanguage CurrcultureName;
		public static string DisplayLanguage;

		public static void CurrentPhoneLanguage()
		{
			// Uses CurrentCulture, the regional format, not the UI language.
			string regionCultureName = CultureInfo.CurrentCulture.Name;
			string language = CultureInfo.CurrentUICulture.EnglishName;
			DisplayLanguage = language;
			DisplayLanguage = DisplayLanguage.ToLower();

			string country = CultureInfo.CurrentUICulture.DisplayName;
			language = language.ToLower();

			// Falls back to English for every culture except the two checked below.
			CurrcultureName = PhoneLanguage.EN;
			regionCultureName = regionCultureName.ToLower();

			// Only Spain and Mexico count as Spanish. Any other Spanish region, or plain "es",
			// stays English.
			if (regionCultureName.StartsWith("es-es") || regionCultureName.StartsWith("es-mx"))
			{
				CurrcultureName = PhoneLanguage.SP;
			}
			else
			{
				CurrcultureName = PhoneLanguage.EN;
			}
		}
	}
}
