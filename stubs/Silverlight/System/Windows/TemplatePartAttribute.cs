// Stands in for the phone's System.Windows.TemplatePartAttribute (Silverlight).
using System;

namespace System.Windows
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }
}
