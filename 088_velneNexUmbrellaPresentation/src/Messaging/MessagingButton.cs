/*
 * Defines the preset dialog buttons, each pairing display text with a button result and the
 * messaging outcome it reports.
 */
using velneNex.Umbrella.Presentation.Resources;
using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Presentation.Messaging
{
	public class MessagingButton
	{
		/// <summary>
		/// Each preset getter builds a fresh instance on every access. Ok and Yes both report
		/// MessagingResult.Yes, while Cancel and No report MessagingResult.No.
		/// </summary>
		public static MessagingButton Ok
		{
			get { return new MessagingButton { Text = MessagingStrings.Button_OK, Result = MessagingButtonResult.Ok, MessagingAction = MessagingResult.Yes }; }
		}

		public static MessagingButton Cancel
		{
			get { return new MessagingButton { Text = MessagingStrings.Button_Cancel, Result = MessagingButtonResult.Cancel, MessagingAction = MessagingResult.No }; }
		}
		public static MessagingButton Yes
		{
			get { return new MessagingButton { Text = MessagingStrings.Button_Yes, Result = MessagingButtonResult.Yes, MessagingAction = MessagingResult.Yes }; }
		}

		public static MessagingButton No
		{
			get { return new MessagingButton { Text = MessagingStrings.Button_No, Result = MessagingButtonResult.No, MessagingAction = MessagingResult.No }; }
		}
		
		/// <summary>
		/// Protected, with protected setters, so new buttons come only from these presets or from
		/// subclasses.
		/// </summary>
		protected MessagingButton()
		{
			
		}
		
		public string Text { get; protected set; }

		public MessagingButtonResult Result { get; protected set; }

		public MessagingResult MessagingAction { get; protected set; }
	}
}
