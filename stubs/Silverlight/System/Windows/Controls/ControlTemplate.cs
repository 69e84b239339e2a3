// Stands in for the phone's System.Windows.Controls.ControlTemplate (Silverlight).
using System;

namespace System.Windows.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public ControlTemplate() { }

        public Type TargetType { get; set; }
    }
}
