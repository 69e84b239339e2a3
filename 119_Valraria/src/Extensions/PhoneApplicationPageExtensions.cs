/*
 * Turns a page's OrientationChanged event into an Rx observable of event patterns. The handler is
 * added when a subscriber subscribes and removed when that subscription is disposed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Microsoft.Phone.Controls;

namespace Valraria.Extensions
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This method is call via a reflected member.")]
	public static class PhoneApplicationPageExtensions
	{
		public static IObservable<EventPattern<OrientationChangedEventArgs>> ObserveOrientationChanged(this PhoneApplicationPage page)
		{
			// This uses the EventHandler-based overload, unlike the delegate-typed overload used
			// for the frame's Navigated event.
			return Observable.FromEventPattern<OrientationChangedEventArgs>(h => page.OrientationChanged += h, h => page.OrientationChanged -= h);
		}
	}
}
