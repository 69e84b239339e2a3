/*
 * On Enter, pushes the TextBox text to its binding source, then runs the attached EnterCommand
 * with that text and optionally clears it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Behaviors
{
	public class EnterTextBoxBehavior : TriggerAction<TextBox>
	{
		public EnterTextBoxBehavior()
		{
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

			// Updating the source first lets a binding with a deferred update trigger receive the
			// typed text before the command runs.
			textBox
				.GetBindingExpression(TextBox.TextProperty)
				.Maybe(x => x.UpdateSource());
			
			var command = TextBoxEx.GetEnterCommand(textBox);
			if (command != null && command.CanExecute(textBox.Text))
			{
				command.Execute(textBox.Text);

				if (IsClearOnSubmitEnabled)
				{
					textBox.Text = string.Empty;
				}
			}

			// This runs even when no command executed, so Enter drops focus whenever either flag
			// is set.
			if (IsClearOnSubmitEnabled || IsAutoLostFocusEnabled)
			{
				textBox.IsEnabled = false;
				textBox.IsEnabled = true;
			}
		}
	}
}
