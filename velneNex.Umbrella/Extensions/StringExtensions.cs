using System.Text;
using System;
using System.Globalization;

namespace velneNex.Umbrella.Extensions
{
	public static class StringExtensions
	{
		public static string InvariantCultureFormat(this string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}

		public static bool IsNullOrEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static bool HasValue(this string value)
		{
			return !string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// The last dotted part of a name: "A.B.C" gives "C".
		/// </summary>
		public static string GetShortName(this string name)
		{
			return name == null ? null : name.Substring(name.LastIndexOf('.') + 1);
		}

		/// <summary>
		/// The text without the suffix, when it ends with it.
		/// </summary>
		public static string TrimEnd(this string value, string suffix, StringComparison comparison)
		{
			return value.EndsWith(suffix, comparison) ? value.Substring(0, value.Length - suffix.Length) : value;
		}

		public static StringBuilder AppendLineInvariant(this StringBuilder builder, string format, params object[] args)
		{
			return builder.AppendLine(format.InvariantCultureFormat(args));
		}
	}
}
