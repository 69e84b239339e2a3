/*
 * Adapts an execute delegate and an optional availability predicate into an ICommand for data
 * binding, so a view model can hand out actions without a class per command; owners call
 * RaiseCanExecuteChanged when their state changes so bound controls query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace Nokia.Beamer.NextGeneration.Commands
{
    internal class DelegateCommand : ICommand
    {
        private readonly Func<Object, Boolean> canExecute;
        private readonly Action<Object> executeAction;

        public DelegateCommand(Action<Object> executeAction)
            : this(executeAction, null)
        {
        }

        public DelegateCommand(Action<Object> executeAction, Func<Object, Boolean> canExecute)
        {
            if (executeAction == null)
            {
                // Rejecting a null action here lets Execute invoke it without its own check.
                throw new ArgumentNullException("executeAction");
            }
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }
        public bool CanExecute(object parameter)
        {
            // With no predicate supplied, the command counts as always executable.
            bool result = true;
            Func<object, bool> canExecuteHandler = this.canExecute;
            if (canExecuteHandler != null)
            {
                result = canExecuteHandler(parameter);
            }

            return result;
        }

        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged()
        {
            // Raising is skipped when nothing has subscribed, avoiding a call on a null delegate.
            if (this.CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }

        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
    }
}
