// Stands in for the phone's System.ComponentModel.CurrentChangingEventArgs (Silverlight's System.Windows.dll).
using System;

namespace System.ComponentModel
{
    public class CurrentChangingEventArgs : EventArgs
    {
        private bool cancel;

        public CurrentChangingEventArgs() : this(true) { }

        public CurrentChangingEventArgs(bool isCancelable) { IsCancelable = isCancelable; }

        public bool IsCancelable { get; private set; }

        public bool Cancel
        {
            get { return cancel; }
            set
            {
                if (value && !IsCancelable) throw new InvalidOperationException("CurrentChanging event can not be canceled.");
                cancel = value;
            }
        }
    }
}
