// Part of the stand-in for the phone's Silverlight controls: how ContentControl and ContentPresenter show their Content.
// An element is their child as it is; other content with a ContentTemplate gets the template's elements as child,
// with the content as their DataContext.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    internal sealed class ContentHost
    {
        private readonly FrameworkElement owner;
        private UIElement child;

        internal ContentHost(FrameworkElement owner) { this.owner = owner; }

        internal UIElement Child { get { return child; } }

        internal void Update(object content, DataTemplate template)
        {
            if (child != null) { owner.RemoveTreeChild(child); child = null; }
            UIElement element = content as UIElement;
            if (element == null && content != null && template != null)
            {
                FrameworkElement built = template.LoadContent() as FrameworkElement;
                if (built != null)
                {
                    built.DataContext = content;
                    element = built;
                }
            }
            if (element == null) return;
            child = element;
            owner.AddTreeChild(element);
        }

        internal IEnumerable<UIElement> Children
        {
            get { if (child != null) yield return child; }
        }
    }
}
