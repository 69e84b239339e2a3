using CyvoTro;
using System;
using System.Windows.Data;

namespace LLDataManager
{
    /// <summary>
    /// This is the value converter used to convert a member name to its display name. 
    /// The value that will be passed into the Convert method will be the member name as a string; names that are phone numbers are shown formatted
    /// </summary>
    public class ChildDisplayNameConverter : IValueConverter
    {
        /// <summary>
        /// Only a name stored or shown as the member's own phone number is reformatted; any other
        /// name comes back unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Name cannot be null.");
            }
            // The exact type is compared, so a subclass or boxed value is rejected rather than
            // converted.
            if (!typeof(String).Equals(value.GetType()))
            {
                throw new ArgumentException("Name must be of type String.", "value");
            }
            string childName = value as string;
            string phone = AssetsManager.Instance.GetPhoneByName(childName);
            if (phone != null)
            {
                // Both the raw number and the FormatPhoneNumber(phone, true) form count as a
                // match, so either stored form gets the same display.
                if( childName == phone || childName == Util.FormatPhoneNumber(phone, true) ) 
                {
                    childName = Util.FormatPhoneNumber(phone, false);
                }
            }
            
            return childName;
        }


        /// <summary>
        /// Display only; returning UnsetValue means a binding never writes the shown name back to
        /// the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
