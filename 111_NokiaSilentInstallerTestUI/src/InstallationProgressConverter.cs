using System;
using System.Globalization;
using System.Windows.Data;
namespace Nokia.SilentInstaller.TestUI
{
    /// <summary>
    /// Converts the internal representation of the installation progress, which is a integer value between 0 (not
    /// installed) and 100 (installed) to a human-readable representation, which is basically a string like "%d
    /// %".
    /// </summary>
    public class InstallationProgressConverter : IValueConverter
    {
        #region Methods (2)

        // Public Methods (2) 

        /// <summary>
        /// Converts the given value with the given value converter
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// Type of the target.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// The converted value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Any non-null value is shown with a percent sign, for example 42 becomes "42 %";
                // no range check is made.
                return value + " %";
            }

            // Shown when the bound value is null.
            return "Unknown";
        }

        /// <summary>
        /// Converts a value back
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="targetType">
        /// Type of the target.
        /// </param>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="culture">
        /// The culture.
        /// </param>
        /// <returns>
        /// Converted value back.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// The method is not supported.
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // we don't support converting back.
            throw new NotSupportedException();
        }

        #endregion Methods
    } // End class: InstallationProgressConverter
} // End namespace: Nokia.SilentInstaller.TestUI
