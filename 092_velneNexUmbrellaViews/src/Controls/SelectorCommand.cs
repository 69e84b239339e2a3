/*
 * Lets a command be attached to any Selector so that picking a single item runs it. Setting the
 * Command attached property builds a Reactive Extensions pipeline over SelectionChanged and stores
 * its IDisposable in a private attached property. Changing or clearing the command disposes that
 * pipeline first. The value passed to CanExecute and Execute is the selector's CommandParameter at
 * the moment of selection, not the selected item.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Controls
{
	public class SelectorCommand
	{
		#region Command

		public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
			"Command",
			typeof(ICommand),
			typeof(SelectorCommand),
			new PropertyMetadata(new PropertyChangedCallback(OnCommandChanged)));

		public static ICommand GetCommand(Selector obj)
		{
			return (ICommand)obj.GetValue(CommandProperty);
		}

		public static void SetCommand(Selector obj, ICommand value)
		{
			obj.SetValue(CommandProperty, value);
		}

		/// <summary>
		/// Holds the live subscription per selector so that the next Command change can dispose it;
		/// it has no public accessors.
		/// </summary>
		private static readonly DependencyProperty SubscriptionProperty = DependencyProperty.RegisterAttached(
			"Subscription",
			typeof(IDisposable),
			typeof(SelectorCommand),
			new PropertyMetadata(null));

		private static void OnCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var uiElement = sender as Selector;
			if (uiElement != null)
			{
				// Runs on every change, including a change to null, so at most one pipeline exists
				// per selector.
				var old = uiElement.GetValue(SubscriptionProperty) as IDisposable;
				if (old != null)
					old.Dispose();
				uiElement.ClearValue(SubscriptionProperty);
			}
			// Build subscription only when the two values are not null.
			if (e.NewValue != null && uiElement != null)
			{
				// The event hookup closures capture only this WeakReference, not the selector
				// itself.
				var weak = new WeakReference(uiElement);
				var icommand = (ICommand)e.NewValue;
				// Only selections that add exactly one non-null item pass. Setting SelectedItem
				// back to null afterwards raises a change with no added item, which the filter
				// drops, and lets the same item fire again when picked again. CanExecute gates
				// Execute, and SubscribeOn runs the handler attachment on the dispatcher.
				uiElement.SetValue(SubscriptionProperty, Observable
					.FromEventPattern<SelectionChangedEventHandler, SelectionChangedEventArgs>(
						h => h.Invoke,
						h => weak.Target.Maybe<Selector>(s => s.SelectionChanged += h),
						h => weak.Target.Maybe<Selector>(s => s.SelectionChanged -= h))
					.Where(a => a.EventArgs.AddedItems != null && a.EventArgs.AddedItems.Count == 1 && a.EventArgs.AddedItems[0] != null)
					.Select(p => (weak.Target as Selector).SelectOrDefault(GetCommandParameter))
					.Do(a =>
					         	{
					         		weak.Target.Maybe<Selector>(s => s.SelectedItem = null);		// Reset SelectedItem in order to solve a bug in silverlight 4.0
					         	})
					.Where(icommand.CanExecute)
					.SubscribeOn(System.Reactive.Concurrency.DispatcherScheduler.Instance)
					.Subscribe(icommand.Execute))
					;
			}
		}

		#endregion

		#region CommandParameter

		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
			"CommandParameter",
			typeof(object),
			typeof(SelectorCommand),
			new PropertyMetadata(new PropertyChangedCallback(OnCommandParameterChanged)));

		public static object GetCommandParameter(Selector obj)
		{
			return obj.GetValue(CommandParameterProperty);
		}

		public static void SetCommandParameter(Selector obj, object value)
		{
			obj.SetValue(CommandParameterProperty, value);
		}

		private static void OnCommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var o = e.NewValue;
		}

		#endregion
	}
}
