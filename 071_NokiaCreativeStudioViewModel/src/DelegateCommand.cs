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
            // A null parameter never matches T, so a null parameter disables the command even when
            // T is a reference type.
            return parameter is T;
        }

        public void Execute(object parameter)
        {
            // Callers must check CanExecute first, because a parameter of another type makes this
            // cast throw.
            _commandAction.Invoke((T)parameter);
        }
    }
}
