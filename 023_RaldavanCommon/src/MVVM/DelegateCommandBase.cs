using System;

namespace Raldavan.Common.MVVM
{
    public abstract class DelegateCommandBase
    {
        #region Protected Members

        /// <summary>
        /// The function to call to evaluate whether this can be executed
        /// </summary>
        protected Func<object, bool> canExecute;

        /// <summary>
        /// Cache that has been updated when CanExecute calls canExecute function delegate
        /// </summary>
        protected bool canExecuteCache = false;

        #endregion

        #region Interface Public Members

        /// <summary>
        /// Determines whether this can execute with the supplied argument
        /// </summary>
        /// <param name="parameter">Context for which the canExecute function should be called</param>
        /// <returns>Whether this command can execute</returns>
        public bool CanExecute(object parameter)
        {
            // Keep the old answer before it is overwritten. The cache starts false, so the first
            // call answering true raises the event.
            bool myCanExecuteCache = canExecuteCache;
            // With no delegate the cache is never touched and no event is raised here.
            if (canExecute != null)
            {
                canExecuteCache = canExecute(parameter);
            }
            else
            {
                //if there is no canexecute defined, allow execution
                return true;
            }

            //if the canexecute comes back with a different result, raise the changed event
            if (canExecuteCache != myCanExecuteCache)
            {
                // The cache is written before raising, so a listener that calls CanExecute again
                // and gets the same answer does not raise the event twice.
                RaiseCanExecuteChanged();
            }

            return canExecuteCache;
        }

        /// <summary>
        /// Event that gets called when the can execute delegate indicates that the statement
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises the can execute changed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            //invoke a null check before firing the can execute delegate
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new System.EventArgs());
            }
        }
        #endregion

    }
}
