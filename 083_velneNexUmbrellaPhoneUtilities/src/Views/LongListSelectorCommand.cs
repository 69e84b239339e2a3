/*
 * An attached ICommand property for LongListSelector that executes the command with the list's
 * selected item when a selection change adds exactly one non-null item. The change callback keeps
 * the Rx subscription in a second, private attached property on the same element. Each time the
 * command is set or cleared, the previous subscription is therefore disposed before any new one is
 * made.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using velneNex.Umbrella.Extensions;
using Microsoft.Practices.ServiceLocation;
using System.Reactive.Linq;


namespace velneNex.Umbrella.Phone.Utilities.Views
{
	public class LongListSelectorCommand
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
			"Command",
			typeof(ICommand),
			typeof(LongListSelectorCommand),
			new PropertyMetadata(OnSelectedItemCommandChanged));

		public static ICommand GetCommand(LongListSelector obj)
		{
			return obj.GetValue(CommandProperty) as ICommand;
		}

		public static void SetCommand(LongListSelector obj, ICommand value)
		{
			obj.SetValue(CommandProperty, value);
		}

		private static readonly DependencyProperty SubscriptionProperty = DependencyProperty.RegisterAttached(
			"Subscription",
			typeof(IDisposable),
			typeof(LongListSelectorCommand),
			new PropertyMetadata(null));

		static void OnSelectedItemCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Clearing or replacing the command ends the earlier subscription; only a non-null
			// command on a LongListSelector is wired.
			var old = sender.GetValue(SubscriptionProperty) as IDisposable;
			if (old != null)
				old.Dispose();
			sender.ClearValue(SubscriptionProperty);
			if (e.NewValue != null && sender as LongListSelector != null)
			{

				// The event add and remove lambdas reach the list only through this WeakReference,
				// so the subscription itself holds no strong reference to the list.
				var weak = new WeakReference(sender as LongListSelector);

				// For example, a tap that adds one item passes the filter, while a clear (zero
				// added) or a two-item add is ignored. The value given to Execute is read back
				// from SelectedItem, not taken from AddedItems.
				sender.SetValue(SubscriptionProperty, Observable.FromEventPattern<SelectionChangedEventHandler, SelectionChangedEventArgs>(
					h => new SelectionChangedEventHandler(h),
					h => weak.Target.Maybe<LongListSelector>(s => s.SelectionChanged += h),
					h => weak.Target.Maybe<LongListSelector>(s => s.SelectionChanged -= h))
						 .Where(a => a.EventArgs.AddedItems != null && a.EventArgs.AddedItems.Count == 1 && a.EventArgs.AddedItems[0] != null)
						 .Select(p => (weak.Target as LongListSelector).SelectOrDefault(a => a.SelectedItem, null))
						 .SubscribeOnDispatcher()
						  .Subscribe((e.NewValue as ICommand).Execute));
			}
		}
	}
}
