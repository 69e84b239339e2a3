// Stands in for the phone's System.Windows.Data.BindingBase (Silverlight).
namespace System.Windows.Data
{
    public abstract class BindingBase
    {
        protected BindingBase() { }

        public object FallbackValue { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
    }
}
