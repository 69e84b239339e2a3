using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interactivity;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Views.Extensions;


namespace velneNex.Umbrella.Views.Behaviors
{
	/// <summary>
	/// Runs Attach on each load and disposes its result on each unload, so the work lives only
	/// while the element is shown.
	/// </summary>
	public abstract class AutoDisposableLoadBehaviorBase<T> : Behavior<T> where T : FrameworkElement
	{
		CompositeDisposable _subscriptions = new CompositeDisposable();
		
		
		protected abstract IDisposable Attach();


		protected override void OnAttached()
		{
			base.OnAttached();

			//each time we are loaded (again or for the first time), we create a new subscription to Attach(),
			//and keep track of it; when unloaded we dispose it and create a new one when reloaded again	
			var serial = new SerialDisposable()
				.DisposeWith(_subscriptions);
			// Stops Attach from running twice on the first load, when both the StartWith tick and
			// the Loaded event arrive.
			var loaded = false;

			AssociatedObject
				.ObserveLoaded()
				.SelectUnit()
				.StartWith(Scheduler.Immediate, Unit.Default)
				.Do(_ =>
				{
					if (!loaded)
					{
						loaded = true;

						serial.Disposable = Attach();
					}
				})
				.Subscribe(_ => { }, e => _log.Error("loaded subscription failed (Attach() throw an exception ?)", e))
				.DisposeWith(_subscriptions);
			
			AssociatedObject
				.ObserveUnloaded()
				.Do(_ =>
				{
					loaded = false;

					// Assigning to the SerialDisposable disposes the previous Attach result.
					serial.Disposable = null;
				})
				.Subscribe(_ => { }, e => _log.Error("unloaded subscription failed", e))
				.DisposeWith(_subscriptions);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			
			_subscriptions.SafeDispose();
			_subscriptions = null;
		}


		#region Log

		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion
	}
}
