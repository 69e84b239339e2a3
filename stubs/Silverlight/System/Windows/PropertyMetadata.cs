// Stands in for the phone's System.Windows.PropertyMetadata (Silverlight): a property's default value and change callback.
namespace System.Windows
{
    public class PropertyMetadata
    {
        public PropertyMetadata() : this(DependencyProperty.UnsetValue, null) { }
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(DependencyProperty.UnsetValue, propertyChangedCallback) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
    }
}
