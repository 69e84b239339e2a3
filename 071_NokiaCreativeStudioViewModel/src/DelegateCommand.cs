/*
 * Wraps a delegate as an ICommand so a bound control can invoke it. The plain form passes the
 * parameter through unchanged, while the generic form checks and casts it to T first.
 */
using System;
using System.Windows.Input;

namespace Nokia.CreativeStudio.ViewModel
{
    public class DelegateCommand : ICommand
    {
        private Action<object> _commandAction;
        public event System.EventHandler CanExecuteChanged;
       
        public DelegateCommand(Action<object> commandAction)
        {
            _commandAction = commandAction;
        }

        public bool CanExecute(object parameter)
        {
            // Always reports executable, whatever the parameter.
            return true;
        }

        public void Execute(object parameter)
        {
            _commandAction.Invoke(parameter);
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private Action<T> _commandAction;
        public event System.EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> commandAction)
        {
            _commandAction = commandAction;
        }

        public bool CanExecute(object parameter)
        {
            // A null parameter is accepted only when T can hold null; otherwise the parameter
            // must be an instance of T.
            return parameter is T || (parameter == null && (object)default(T) == null);
        }

        public void Execute(object parameter)
        {
            // A non-null parameter that is not a T makes the cast throw InvalidCastException, and
            // a null parameter with a value-type T throws NullReferenceException on unboxing.
            _commandAction.Invoke((T)parameter);
        }
    }
}
