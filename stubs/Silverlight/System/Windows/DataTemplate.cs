// Stands in for the phone's System.Windows.DataTemplate (Silverlight): builds an item's elements on LoadContent.
using System;

namespace System.Windows
{
    public class DataTemplate : FrameworkTemplate
    {
        public DataTemplate() { }

        public object DataType { get; set; }

        public DependencyObject LoadContent() { return BuildContent(); }
    }
}
