/*
 * Static front for the process-wide IPerformanceCountersService held in Service. Each call first
 * checks that Service is set and enabled. Otherwise measurements and counts are skipped, actions
 * still run, and the methods return null.
 */
using System;
using System.Reactive.Disposables;

namespace velneNex.Umbrella.Services.Diagnostics
{
	public static class Performance
	{
		public static Contract.Diagnostics.IPerformanceCountersService Service { get; set; }

		public static IDisposable Measure(String name)
		{
			if (Service != null && Service.IsEnabled)
			{
				var service = Service;
				return service.Measure(name);
			}

			return null;
		}

		public static void Measure(String name, Action action)
		{
			if (Service != null && Service.IsEnabled)
			{
				var service = Service;
				service.Measure(name, action);
			}
			else
			{
				action();
			}
		}

		public static T Measure<T>(String name, Func<T> action)
		{
			if (Service != null && Service.IsEnabled)
			{
				var result = default(T);

				var service = Service;
				// The lambda stores the action's result in the captured local, so it can be
				// returned after the service has timed the action.
				service.Measure(name, () => result = action());

				return result;
			}

			return action();
		}

		public static IDisposable Count(String name)
		{
			Action disposeAction = null;
			if (Service != null && Service.IsEnabled)
			{
				var service = Service;
				service.Increment(name);
				if (disposeAction == null)
				{
					// The decrement reads the static Service when disposed, not the instance that
					// was incremented above.
					disposeAction = () =>
					{
						Service.Decrement(name);
					};
				}
				return disposeAction.ToDisposable();
			}

			return null;
		}

		public static Int64? Increment(String name)
		{
			if (Service != null && Service.IsEnabled)
			{
				return Service.Increment(name);
			}

			return null;
		}

		public static Int64? Decrement(String name)
		{
			if (Service != null && Service.IsEnabled)
			{
				return Service.Decrement(name);
			}

			return null;
		}

		public static Boolean IsEnabled
		{
			get
			{
				return Service != null && Service.IsEnabled;
			}
			set
			{
				if (Service == null)
				{
					// Setting needs a service, while reading just reports false when none is set.
					throw new InvalidOperationException("Service is null, cannot be set to Enabled.");
				}

				Service.IsEnabled = value;
			}
		}
	}
}
