/*
 * Wraps a delegate as an ICommand, in a generic form that passes a typed argument and a plain form
 * that takes none. Each constructor stores the delegate and, when given, a can-execute predicate
 * in the inherited canExecute member. The public Execute overloads route through the explicit
 * ICommand.Execute, so calls from code and from a bound control run the same path.
 */
using System;
using System.Windows.Input;

namespace Raldavan.Common.MVVM
{
    public class DelegateCommand<T> : DelegateCommandBase, ICommand
    {
        private Action<T> executeAction;
        public DelegateCommand(Action<T> executeAction)
        {
            this.executeAction = executeAction;
        }

        public DelegateCommand(Action<T> executeAction, Func<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        void ICommand.Execute(object parameter)
        {
            // The object parameter is cast to T, so a value of another type throws
            // InvalidCastException, and null throws when T is a non-nullable value type.
            executeAction((T)parameter);
        }

        public void Execute(T parameter)
        {
            ((ICommand)this).Execute(parameter);
        }
    }
    public class DelegateCommand : DelegateCommandBase, ICommand
    {
        private Action executeAction;

        public DelegateCommand(Action executeAction)
        {
            this.executeAction = executeAction;
        }

        public DelegateCommand(Action executeAction, Func<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public void Execute()
        {
            ((ICommand)this).Execute(null);
        }

        void ICommand.Execute(object parameter)
        {
            executeAction();
        }
    }

}
