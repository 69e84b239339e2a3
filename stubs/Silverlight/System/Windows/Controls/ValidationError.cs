// Stands in for the phone's System.Windows.Controls.ValidationError (Silverlight).
namespace System.Windows.Controls
{
    public class ValidationError
    {
        internal ValidationError(object errorContent, System.Exception exception)
        {
            ErrorContent = errorContent;
            Exception = exception;
        }

        public object ErrorContent { get; private set; }
        public System.Exception Exception { get; private set; }

        public override string ToString() { return ErrorContent != null ? ErrorContent.ToString() : string.Empty; }
    }
}
