/*
 * On Enter, runs the PasswordBox's attached EnterCommand with the current password, then
 * optionally clears the box and drops its focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Behaviors
{
	public class EnterPasswordBoxBehavior : TriggerAction<PasswordBox>
	{
		public EnterPasswordBoxBehavior()
		{
			// Dropping focus is on by default; clearing is off.
			IsAutoLostFocusEnabled = true;
		}
				
		public bool IsClearOnSubmitEnabled { get; set; }
		public bool IsAutoLostFocusEnabled { get; set; }


		protected override void Invoke(object parameter)
		{
			var args = parameter as KeyEventArgs;
			if (args == null)
				return;

			if (args.Key != Key.Enter)
				return;

			var textBox = AssociatedObject;
			if (textBox == null)
				return;

			textBox
				.GetBindingExpression(PasswordBox.PasswordCharProperty)
				.Maybe(x => x.UpdateSource());
			
			// With no command, or one that refuses the password, the method returns before
			// clearing or dropping focus.
			var command = PasswordBoxEx.GetEnterCommand(textBox);
			if (command == null)
				return;

			if (!command.CanExecute(textBox.Password))
				return;

			command.Execute(textBox.Password);

			if (IsClearOnSubmitEnabled)
			{
				textBox.Password = string.Empty;
			}

			// Disabling then re-enabling the box makes it give up keyboard focus; clearing implies
			// this too.
			if (IsClearOnSubmitEnabled || IsAutoLostFocusEnabled)
			{
				textBox.IsEnabled = false;
				textBox.IsEnabled = true;
			}
		}
	}
}
