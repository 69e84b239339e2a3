using System.Windows;

namespace Drive
{
    /// <summary>
    /// The app's resources (brushes, sizes, settings) by key, from the application's resources;
    /// a key that is not there gives the type's default.
    /// </summary>
    public static class AppResources
    {
        public static T Get<T>(string key)
        {
            object value = Application.Current != null && Application.Current.Resources.Contains(key) ? Application.Current.Resources[key] : null;
            return value is T ? (T)value : default(T);
        }
    }
}
