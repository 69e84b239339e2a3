/*
 * Declares the attached EnterCommand property, an ICommand defaulting to null, which
 * EnterPasswordBoxBehavior reads and executes with the password when Enter is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace velneNex.Umbrella.Views.Behaviors
{
	public class PasswordBoxEx
	{
		public static readonly DependencyProperty EnterCommandProperty =
			DependencyProperty.RegisterAttached("EnterCommand", typeof(ICommand), typeof(PasswordBoxEx), new PropertyMetadata(null));

		public static ICommand GetEnterCommand(PasswordBox obj)
		{
			return (ICommand)obj.GetValue(EnterCommandProperty);
		}

		public static void SetEnterCommand(PasswordBox obj, ICommand value)
		{
			obj.SetValue(EnterCommandProperty, value);
		}
	}
}
