// Stands in for the phone's System.Windows.Data.Binding (Silverlight): what a BindingExpression reads and writes.
using System.Globalization;

namespace System.Windows.Data
{
    public class Binding : BindingBase
    {
        public Binding() { Mode = BindingMode.OneWay; }

        public Binding(string path) : this()
        {
            if (path != null) Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        public bool NotifyOnValidationError { get; set; }
        public bool ValidatesOnExceptions { get; set; }
        public bool ValidatesOnDataErrors { get; set; }
        public bool ValidatesOnNotifyDataErrors { get; set; }
        public bool BindsDirectlyToSource { get; set; }
    }
}
