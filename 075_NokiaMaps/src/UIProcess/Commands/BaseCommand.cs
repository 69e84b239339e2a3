/*
 * An abstract command base where subclasses supply Execute; CanExecute always reports true and can
 * also be used to raise CanExecuteChanged, guarded against re-entrant raising.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Nokia.Maps.UIProcess.Commands
{
    public abstract class BaseCommand : ICommand
    {
		public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Stays true while handlers run, so a handler that calls CanExecute again does not
        /// recurse.
        /// </summary>
        private bool raisingCanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            // Only a bool parameter with a subscriber raises CanExecuteChanged, once per outer call.
            if (parameter is bool && CanExecuteChanged != null && !raisingCanExecuteChanged)
            {
                raisingCanExecuteChanged = true;
                try
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
                finally
                {
                    // Resetting in finally keeps a throwing handler from blocking every later
                    // raise.
                    raisingCanExecuteChanged = false;
                }
            }
            return true;
        }
    }
}
