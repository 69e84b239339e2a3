/*
 * Formats an elapsed time span for a culture, defaulting to past mode.
 */
using System;
using System.Globalization;

namespace velneNex.Umbrella.Views.Converters.PrettyDate
{
    public interface IPrettyDateFormatter
    {
        string Format(TimeSpan elapsed, CultureInfo culture, PrettyDateMode mode = PrettyDateMode.Past);
    }
}
