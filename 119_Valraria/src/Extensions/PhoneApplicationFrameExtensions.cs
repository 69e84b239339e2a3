/*
 * Exposes a frame's Navigated event as an Rx observable. Each subscription attaches its own
 * handler to the frame, and disposing the subscription detaches that handler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Valraria.Extensions
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This method is call via a reflected member.")]
	public static class PhoneApplicationFrameExtensions
	{
		public static IObservable<EventPattern<NavigationEventArgs>> ObserveNavigated(this PhoneApplicationFrame frame)
		{
			return Observable.FromEventPattern<NavigatedEventHandler, NavigationEventArgs>(h => frame.Navigated += h, h => frame.Navigated -= h);
		}
	}
}
