// Stands in for the phone's System.Windows.FrameworkTemplate (Silverlight): what a template builds, given by the XAML
// loader as a factory (ContentFactory) and kept as its XAML text (Xaml).
using System;

namespace System.Windows
{
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal FrameworkTemplate() { }

        /// <summary>Builds one copy of the template's content; set by the XAML loader (or by code).</summary>
        public Func<DependencyObject> ContentFactory { get; set; }

        /// <summary>The template's XAML text, kept for the loader.</summary>
        public string Xaml { get; set; }

        internal DependencyObject BuildContent()
        {
            Func<DependencyObject> factory = ContentFactory;
            return factory != null ? factory() : null;
        }
    }
}
