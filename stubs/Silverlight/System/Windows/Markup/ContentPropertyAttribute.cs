// Stands in for the phone's System.Windows.Markup.ContentPropertyAttribute (Silverlight): names the property that
// a XAML element's child elements or text set (the loader reads it).
using System;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
