using System;
using System.Windows;
using System.Windows.Input;

namespace Nokia.Maps.UIProcess.Commands
{
    public abstract class BaseCommand : ICommand
    {
		public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            // Only a bool parameter with a subscriber raises CanExecuteChanged.
            if (parameter is bool && CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
            // Always runnable, whatever the parameter.
            return true;
        }
    }
}
