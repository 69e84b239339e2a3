/*
 * Command that runs its stored action on every Execute and ignores the parameter; it always
 * reports itself executable and never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace Drive.FrameworkExtensions
{
    public class RelayCommand : ICommand
    {
        private readonly Action action;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action action)
        {
            this.action = action;
        }

        public void Execute(object parameter)
        {
            action();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
