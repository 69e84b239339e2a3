using System;
using System.Globalization;
using System.Windows.Data;
namespace Nokia.SilentInstaller.TestUI
{
    /// <summary>
    /// Converts the internal representation of the installation status, which is a integer value from 0 until 2, to
    /// a human-readable string.
    /// </summary>
    public class InstallationStatusConverter : IValueConverter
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
                // The cast throws if the bound value is not a boxed int, so this converter suits
                // only the integer Installed property.
                var installationValue = (int)value;

                string displayString = null;

                // The same codes 0, 1 and 2 are counted as failed, staged and installed by the
                // view model.
                switch (installationValue)
                {
                    case 0:
                        displayString = "NotInstalled";
                        break;

                    case 1:
                        displayString = "Staged";
                        break;

                    case 2:
                        displayString = "Installed";
                        break;
                }

                // Any other status gives null, which shows as empty text rather than "Unknown".
                return displayString;
            }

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
    } // End class: InstallationStatusConverter
} // End namespace: Nokia.SilentInstaller.TestUI
