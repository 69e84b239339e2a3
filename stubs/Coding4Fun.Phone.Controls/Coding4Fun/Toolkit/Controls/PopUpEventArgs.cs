// Replaces Coding4Fun's Coding4Fun.Toolkit.Controls.PopUpEventArgs: what a prompt's Completed event carries.
using System;

namespace Coding4Fun.Toolkit.Controls
{
    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; set; }

        public TPopUpResult PopUpResult { get; set; }

        public Exception Error { get; set; }
    }
}
