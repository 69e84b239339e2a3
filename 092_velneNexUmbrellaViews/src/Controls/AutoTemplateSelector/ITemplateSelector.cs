/*
 * Template selector whose DataTemplate is meant for elements that pass IsValid.
 */
using System.Windows;
using System.Windows.Controls;

namespace velneNex.Umbrella.Views.Controls.AutoTemplateSelector
{
    public interface ITemplateSelector
    {
        bool IsValid(FrameworkElement element);
        DataTemplate Template { get; set; }
    }
}
