// Stands in for the phone's System.Windows.PropertyPath (Silverlight): a dotted path of property names.
namespace System.Windows
{
    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
            if (pathParameters != null && pathParameters.Length > 0) Property = pathParameters[0] as DependencyProperty;
        }

        public PropertyPath(object parameter)
        {
            Property = parameter as DependencyProperty;
            Path = Property != null ? Property.Name : (parameter == null ? string.Empty : parameter.ToString());
        }

        public string Path { get; private set; }

        internal DependencyProperty Property { get; private set; }
    }
}
