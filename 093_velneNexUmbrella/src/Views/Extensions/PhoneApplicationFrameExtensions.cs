/*
 * Turns the frame's OrientationChanged and BackKeyPress events into observables that yield only
 * the event arguments, so callers can combine them with Rx operators.
 */
namespace velneNex.Umbrella.Views.Extensions {
  using System;
  using System.ComponentModel;
  using System.Reactive;
  using System.Reactive.Linq;
  using Microsoft.Phone.Controls;

  public static class PhoneApplicationFrameExtensions
  {
    public static IObservable<OrientationChangedEventArgs> ObserveOrientationChanged(this PhoneApplicationFrame frame)
    {
      // FromEventPattern attaches the handler when a subscription starts and detaches it when that
      // subscription is disposed.
      return Observable.FromEventPattern<OrientationChangedEventArgs>(h => frame.OrientationChanged += h, h => frame.OrientationChanged -= h).Select(ep => ep.EventArgs);
    }

    public static IObservable<CancelEventArgs> ObserveBackKeyPress(this PhoneApplicationFrame frame)
    {
      return Observable.FromEventPattern<CancelEventArgs>(h => frame.BackKeyPress += h, h => frame.BackKeyPress -= h)
        .Select(args => args.EventArgs);
    }
  }
}
