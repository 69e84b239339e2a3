/*
 * Turns key-up events on an element into a Unit stream that fires only for WaitedKey;
 * HandledEventsToo decides whether events already marked handled still arrive.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Localization
{
	internal class KeyboardBehavior
	{
		public bool HandledEventsToo { get; set; }

		public Key WaitedKey { get; set; }

		// WARNING: You have to dispose this stream if you subscribe to it
		public IObservable<Unit> Attach( UIElement element )
		{
			// HandledEventsToo is read when the handler is added at subscription, WaitedKey on
			// every event.
			return
				Observable
					.FromEventPattern<KeyEventHandler, KeyEventArgs>(
						h => new KeyEventHandler( h ),
						h => element.AddHandler( UIElement.KeyUpEvent, h, HandledEventsToo ),
						h => element.RemoveHandler( UIElement.KeyUpEvent, h ) )
					.Where( args => args.EventArgs.Key == WaitedKey )
					.Select( _ => Unit.Default );
		}
	}
}
