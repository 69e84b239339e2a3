/*
 * Holds the caption, text and commands of a message dialog as declared properties. The commands
 * come from a factory that is handed this view model, so they can reach its Controller.
 */
using System;
using System.Collections.Generic;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Presentation.Messaging.Show
{
	public class ShowViewModel : ViewModelBase, IMessagingViewModel
	{
		public ShowViewModel( string caption, string text, Func<ShowViewModel, IEnumerable<MessagingCommand>> commandsFactory )
		{
			this.DeclareProperty( "Caption", () => caption );
			this.DeclareProperty( "Text", () => text );
			this.DeclareProperty( "Commands", () => commandsFactory( this ) );
		}

		/// <summary>
		/// Constructor for dialogs with an opt-out box. On top of the first constructor's
		/// properties, it sets CanPreventAskAgain and declares DontAskAgain, seeded with
		/// defaultDontShowAgain.
		/// </summary>
		public ShowViewModel( string caption, string text, bool defaultDontShowAgain, Func<ShowViewModel, IEnumerable<MessagingCommand>> commandsFactory )
			: this( caption, text, commandsFactory )
		{
			this.CanPreventAskAgain = true;
			this.DeclareProperty( () => this.DontAskAgain, () => defaultDontShowAgain );
		}

		public IMessagingController Controller { get; set; }

		public bool CanPreventAskAgain { get; set; }
		public IDynamicProperty< bool > DontAskAgain { get { return this.GetProperty< bool >(); } }
	}
}
