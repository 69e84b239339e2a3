/*
 * Ties a dependency object's localized values to the Localization.Refresh stream, applying them
 * through Localization.SetValue on each notification. The descriptors come from
 * Localization.GetDescriptors for the target and key, through Lazy.Get. Disposal ends the
 * subscription, and in a design tool the class does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Light;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Localization
{
	public class LocalizationBehavior : IDisposable
	{
		private IDisposable subscription;
		private string key;
		private IEnumerable<LocalizationValueDesciptor> descriptors;

		public DependencyObject Target { get; private set; }

		public LocalizationBehavior(DependencyObject target, string key)
		{
			// In a design tool nothing is set up, so Target and subscription stay null; Dispose
			// checks the same flag.
			if (!DesignTimeHelper.IsInDesignTool)
			{
				this.Target = target;
				this.key = key;

				var element = this.Target as FrameworkElement;
				// A FrameworkElement subscribes to Refresh only after its first LayoutUpdated
				// event, since Take(…, 1) stops after one; other targets observe Refresh on the
				// dispatcher.
				var source = (element == null)
					? Localization.Refresh.ObserveOnDispatcher()
					: Observable
						.Take(element.ObserveLayoutUpdated(), 1, Scheduler.Immediate)
						.SelectMany(_ => Localization.Refresh);
				// Each notification sets every descriptor's value, and an error breaks into the
				// debugger.
				this.subscription = source.Subscribe(
					_ => this.Descriptors.ForEach(Localization.SetValue),
					(Exception err) => Debugger.Break());
			}
		}

		internal IEnumerable<LocalizationValueDesciptor> Descriptors
		{
			get { return Lazy.Get(ref this.descriptors, () => Localization.GetDescriptors(this.Target, this.key)); }
		}

		protected virtual void Dispose( bool disposing )
		{
			if (!DesignTimeHelper.IsInDesignTool)
			{
				this.subscription.Maybe(s => s.Dispose());
				this.subscription = null;
			}
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize(this);
		}

		~LocalizationBehavior()
		{
			this.Dispose( true );
		}
	}
}
