// Stands in for the phone's System.Windows.StartupEventArgs (Silverlight).
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs()
        {
            InitParams = new Dictionary<string, string>();
        }

        public IDictionary<string, string> InitParams { get; private set; }
    }
}
