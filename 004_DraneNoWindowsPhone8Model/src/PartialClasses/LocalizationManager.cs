using System.Globalization;

namespace DraneNo.WindowsPhone8.Model.PartialClasses
{
    /// <summary>
    /// Tells the app's string resources when the display culture changes, so bound texts are read again.
    /// </summary>
    public static class LocalizationManager
    {
        public static event EntityDelegate<object, CultureInfo> CultureChanged;
    }
}
