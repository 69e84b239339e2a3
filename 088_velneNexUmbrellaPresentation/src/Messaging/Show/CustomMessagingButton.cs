/*
 * Lets callers make a button with their own text. Null text throws, and result and action default
 * to Ok and Yes.
 */
using System;

using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Presentation.Messaging.Show
{
	public sealed class CustomMessagingButton : MessagingButton
	{
		public CustomMessagingButton(string text, MessagingButtonResult result = MessagingButtonResult.Ok, MessagingResult action = MessagingResult.Yes)
		{
			if (text == null) throw new ArgumentNullException("text");
		
			this.Text = text;
			this.Result = result;
			this.MessagingAction = action;
		}
	}
}
