#region Using Directives
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
#endregion
namespace Valraria.Converters
{
	/// <summary>
	/// Converts the difference between the given date and the current date into a friendlier text format.
	/// </summary>
	public class TimePeriodConverter : IValueConverter
	{
		#region IValueConverter Members
		/// <summary>
		/// Converts the difference between the given date and the current date into a friendlier text format.
		/// </summary>
		/// <param name="value">The date to compare agains the current date.</param>
		/// <param name="targetType">The target type of the value parameter.</param>
		/// <param name="parameter">An optional parameter that is not used.</param>
		/// <param name="culture">The culture to use for the conversion.</param>
		/// <returns>A friendlier version of the difference between the given date and the current date.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// value must be non-null, since ToString is called on it directly; a date that fails
			// to parse yields null here, and the binding then shows an empty string.
			int? diff = DatesDifference.CalcDays(value.ToString());
			if (!diff.HasValue) return string.Empty;

			// The day count is turned back into invariant text because DayConverter matches its
			// zero and one cases as exact strings, so a count of 0 reads as today.
			return DayConverter.Convert(String.Format(CultureInfo.InvariantCulture, "{0}", diff.Value));
		}

		/// <summary>
		/// Returns whether the given background is white; the result is inverted when the parameter is "invert".
		/// </summary>
		/// <param name="value">The background name.</param>
		/// <param name="targetType">The target type of the value parameter.</param>
		/// <param name="parameter">An optional parameter; "invert" inverts the result.</param>
		/// <param name="culture">The culture to use for the conversion.</param>
		/// <returns>True if the background is white (or not white when inverted); otherwise false.</returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not a string becomes null and so never equals "white".
			string background = value as string;
			
			bool marginOn = background == "white";

			// Any parameter other than exactly "invert" leaves the result unchanged.
			if (( parameter as string ) == "invert")
				marginOn = !marginOn;

			return marginOn;
		}
		#endregion
	}
}
