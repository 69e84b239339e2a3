/*
 * Pairs button text and a bindable command with the messaging outcome it stands for.
 */
using System.Windows.Input;

using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Presentation.Messaging.Show
{
	public class MessagingCommand
	{
		public string Text { get; set; }

		public ICommand Command { get; set; }

		public MessagingResult MessagingAction { get; set; }
	}
}
