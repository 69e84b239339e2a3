/*
 * Keeps a list of action names, starting with the one passed to the constructor and adding others
 * only when they are not already present.
 */
using System;
using System.Collections.Generic;

namespace com.tortatra.basis
{
    public class IntentFilter
    {
        /// <summary>
        /// Action associated with this filter.
        /// </summary>
        private List<string> mActions;

        /// <summary>
        /// Returns the list itself, so additions made through it skip AddAction's duplicate check.
        /// </summary>
        protected internal virtual List<String> Actions
        {
            get
            {
                return mActions;
            }
        }

        public IntentFilter(string a_Action)
        {
            mActions = new List<string>();
            mActions.Add(a_Action);
        }

        public void AddAction(string a_Action)
        {
            if (!mActions.Contains(a_Action))
            {
                mActions.Add(a_Action);
            }
        }
    }
}
