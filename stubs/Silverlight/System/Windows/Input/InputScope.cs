// Stands in for the phone's System.Windows.Input.InputScope (Silverlight): which keyboard a text box asks for.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Input
{
    public sealed class InputScope : DependencyObject
    {
        private readonly List<InputScopeName> names = new List<InputScopeName>();

        public InputScope() { }

        public IList Names { get { return names; } }
    }
}
