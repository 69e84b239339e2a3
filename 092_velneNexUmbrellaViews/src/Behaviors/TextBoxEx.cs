/*
 * Holds the EnterCommand attached property, which TextBoxBehavior reads when Enter is pressed and
 * then runs with the box's text as its parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace velneNex.Umbrella.Views.Behaviors
{
    public class TextBoxEx
    {
        public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.RegisterAttached(
            "EnterCommand",
            typeof(ICommand),
            typeof(TextBoxEx),
            new PropertyMetadata(null));

        public static ICommand GetEnterCommand(TextBox obj)
        {
            // The cast throws if a value that is not an ICommand was stored.
            return (ICommand)obj.GetValue(EnterCommandProperty);
        }

        public static void SetEnterCommand(TextBox obj, ICommand value)
        {
            obj.SetValue(EnterCommandProperty, value);
        }
    }
}
