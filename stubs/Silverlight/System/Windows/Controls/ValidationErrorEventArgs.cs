// Stands in for the phone's System.Windows.Controls.ValidationErrorEventArgs (Silverlight).
namespace System.Windows.Controls
{
    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        public ValidationErrorEventArgs() { }

        public ValidationErrorEventArgs(Exception exception, ValidationErrorEventAction action)
        {
            Exception = exception;
            Action = action;
        }

        public Exception Exception { get; private set; }
        public ValidationErrorEventAction Action { get; private set; }
        public ValidationError Error { get { return new ValidationError(Exception != null ? Exception.Message : null, Exception); } }
        public bool Handled { get; set; }
    }
}
