/*
 * Turns a short, nearly stationary touch into a command execution and keeps the control's enabled
 * state in step with that command. ManipulationStarted starts a stopwatch, and
 * ManipulationCompleted checks duration, scale and movement before calling Execute with
 * CommandParameter. Changes to Command, CommandParameter or DisableWhenNoCommand, and each
 * CanExecuteChanged from the current command, recompute IsEnabled and switch the Normal or
 * Disabled visual state. The CanExecuteChanged subscription is replaced on each command change and
 * rebuilt on Loaded.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Controls
{
	public class TapButton : ContentControl
	{
		IDisposable _canExecuteSubscription;
		/// <summary>
		/// Null until the first ManipulationStarted, so a completion without an earlier start never
		/// executes.
		/// </summary>
		private Stopwatch _start;
		private IScheduler _dispatcher;

		public TapButton()
		{
			// Points template lookup at the default style registered for TapButton.
			DefaultStyleKey = typeof(TapButton);
			_dispatcher = DispatcherScheduler.Instance;

			ManipulationStarted += TapButton_ManipulationStarted;
			ManipulationCompleted += TapButton_ManipulationCompleted;
			Loaded += TapButton_Loaded;
		}

		private void TapButton_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
		{
			_start = Stopwatch.StartNew();
		}

		void TapButton_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			if (Command != null && _start != null)
			{
				// A tap must last under one second, show no pinch scaling and move less than 15
				// units on each axis; a 20-unit horizontal drag, for example, fails the X check
				// and runs nothing.
				if (_start.Elapsed.TotalSeconds < 1.0d)
				{
					if (e.TotalManipulation.Scale.X == 0.0D && e.TotalManipulation.Scale.Y == 0.0D)
					{
						if (Math.Abs(e.TotalManipulation.Translation.X) < 15.0D)
						{
							if (Math.Abs(e.TotalManipulation.Translation.Y) < 15.0D)
							{
								// With StopPropagation on, the routed event is marked handled
								// before the command runs.
								if (StopPropagation) e.Handled = true;
								Command.Execute(CommandParameter);
							}
						}
					}
				}
			}
		}

		void TapButton_Loaded(object sender, RoutedEventArgs e)
		{
			// The CanExecuteChanged subscription ends when ObserveUnloaded produces a value, so
			// each Loaded builds a new one and refreshes IsEnabled.
			SubscribeCanExecuteChanged(Command);
		}

		#region Command Property

		/// <summary>
		/// Gets or sets the Command Property
		/// </summary>
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		private static void OnCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			((TapButton)obj).OnCommandChanged(e);
		}

		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(TapButton), new PropertyMetadata(OnCommandChanged));
		#endregion

		#region StopPropagation Property

		/// <summary>
		/// Gets or sets the StopPropagation Property.
		/// </summary>
		public bool StopPropagation
		{
			get { return (bool)GetValue(StopPropagationProperty); }
			set { SetValue(StopPropagationProperty, value); }
		}

		/// <summary>
		/// StopPropagation Dependency Property
		/// </summary>
		public static readonly DependencyProperty StopPropagationProperty =
			DependencyProperty.Register("StopPropagation", typeof(bool), typeof(TapButton),
			new PropertyMetadata(false));

		#endregion

		#region CommandParameter Property

		/// <summary>
		/// CanExecute receives CommandParameter, so a new parameter can change the enabled state.
		/// </summary>
		private static void OnCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			((TapButton)obj).UpdateIsEnabled();
		}

		/// <summary>
		/// Gets or sets the CommandParameter Property
		/// </summary>
		public object CommandParameter
		{
			get { return (object)GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}
		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.Register("CommandParameter", typeof(object), typeof(TapButton), new PropertyMetadata(OnCommandParameterChanged));
		#endregion

		#region DisableWhenNoCommand Property

		/// <summary>
		/// Gets or sets the DisableWhenNoCommand Property.
		/// </summary>
		public bool DisableWhenNoCommand
		{
			get { return (bool)GetValue(DisableWhenNoCommandProperty); }
			set { SetValue(DisableWhenNoCommandProperty, value); }
		}


		private static void OnDisableWhenNoCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			((TapButton)obj).UpdateIsEnabled();
		}

		/// <summary>
		/// DisableWhenNoCommand Dependency Property
		/// </summary>
		public static readonly DependencyProperty DisableWhenNoCommandProperty =
			DependencyProperty.Register("DisableWhenNoCommand", typeof(bool), typeof(TapButton),
			new PropertyMetadata(true, OnDisableWhenNoCommandChanged));

		#endregion

		void OnCommandChanged(DependencyPropertyChangedEventArgs e)
		{
			var newCommand = e.NewValue as ICommand;
			SubscribeCanExecuteChanged(newCommand);
		}

		/// <summary>
		/// Disposes any earlier subscription before creating one for the new command, and
		/// recomputes IsEnabled even when the command is null.
		/// </summary>
		void SubscribeCanExecuteChanged(ICommand command)
		{
			if (_canExecuteSubscription != null) _canExecuteSubscription.Dispose();

			if(command != null)
			{
				_canExecuteSubscription =
					Observable
						.FromEventPattern(
							(EventHandler h) => command.CanExecuteChanged += h,
							(EventHandler h) => command.CanExecuteChanged -= h
						)
						.TakeUntil(this.ObserveUnloaded())
						.Subscribe(_ => UpdateIsEnabled());
				;
			}

			UpdateIsEnabled();
		}

		void UpdateIsEnabled()
		{
			// Without a command the button is enabled only when DisableWhenNoCommand is false;
			// with its default of true, the button is disabled.
			var isEnabled = Command == null
				? !DisableWhenNoCommand
				: Command.CanExecute(CommandParameter);

			IsEnabled = isEnabled;

			if (isEnabled)
				VisualStateManager.GoToState(this, "Normal", true);
			else
				VisualStateManager.GoToState(this, "Disabled", true);
		}
	}
}
