// Stand-in for the phone's Windows.UI.Xaml.Markup.ContentPropertyAttribute (Windows Runtime XAML); present so
// the parts' using directive for this namespace resolves.
using System;

namespace Windows.UI.Xaml.Markup
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
