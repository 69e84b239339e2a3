/*
 * Exposes a popup's Closed event as an observable of Unit, built on the shared
 * FrameworkElementExtensions event helper, so the passed subscription options govern how the
 * handler is attached and detached.
 */
using System;
using System.Reactive;
using System.Windows.Controls.Primitives;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Extensions
{
	public static class PopupExtensions
	{
		public static IObservable<Unit> ObserveClosed( this Popup popup, FrameworkElementExtensions.UiEventSubscriptionsOptions options = FrameworkElementExtensions.UiEventSubscriptionsOptions.Default )
		{
			return
				FrameworkElementExtensions
					.FromEventPattern<EventHandler, EventArgs>( h => popup.Closed += h,
																h => popup.Closed -= h,
																popup,
																options )
					.SelectUnit();
		}
	}
}
