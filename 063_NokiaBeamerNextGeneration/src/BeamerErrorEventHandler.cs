using System;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// Delegate, which is used to pass along relevant error information.
    /// </summary>
    public delegate void BeamerErrorEventHandler(object sender, BeamerErrorEventArgs e);
}
