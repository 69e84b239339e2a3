/*
 * Decorator that takes an element and returns a FrameworkElement.
 */
using System.Windows;

namespace velneNex.Umbrella.Views.Controls
{
    public interface IControlDecorator
    {
        FrameworkElement Decorate(FrameworkElement element);
    }
}
