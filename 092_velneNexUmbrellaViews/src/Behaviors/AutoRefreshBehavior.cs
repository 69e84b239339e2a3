/*
 * Periodically re-applies an element's existing binding so its value is converted again. On attach
 * it finds the named dependency property by reflection, copies that property's binding and wraps
 * its converter. Each Convert call then has ScheduleRefresh queue a delayed dispatcher callback
 * that sets the copied binding again, which runs Convert once more and keeps the cycle going. The
 * delay is an IAutoRefreshConverter's non-zero interval, else DefaultInterval, else 20 seconds.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Converters;

namespace velneNex.Umbrella.Views.Behaviors
{
	public class AutoRefreshBehavior : Behavior<FrameworkElement>
	{
		#region GetDependencyPropertyFields

		private static readonly Func<Type, string, FieldInfo[]> _getDependencyPropertyFields = GetDependencyPropertyFields;

		/// <summary>
		/// Matches public static DependencyProperty fields by exact name; FlattenHierarchy lets
		/// fields declared on base classes match too, so a property inherited by the element is
		/// still found.
		/// </summary>
		private static FieldInfo[] GetDependencyPropertyFields(Type type, string propertyName)
		{
			return type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
				.Where(field => field.IsStatic && field.IsPublic && field.FieldType == typeof(DependencyProperty) && field.Name == propertyName)
				.ToArray();
		}

		#endregion

		static AutoRefreshBehavior()
		{
			_getDependencyPropertyFields = _getDependencyPropertyFields.AsLockedMemoized();
		}

		/// <summary>
		/// Pending refresh from ScheduleRefresh; disposing it cancels the delayed re-bind.
		/// </summary>
		IDisposable subscription;
		DependencyProperty dependencyProperty;
		System.Windows.Data.Binding binding;


		/// <summary>
		/// Given without the suffix: OnAttached appends "Property", so "Text" is looked up as the
		/// field TextProperty.
		/// </summary>
		public string PropertyName { get; set; }

		public TimeSpan? DefaultInterval { get; set; }


		protected override void OnAttached()
		{
			base.OnAttached();
			
			// When either step fails the behavior stays inert: no binding is replaced and no
			// refresh is ever scheduled.
			if (!InitDependencyProperty())
				return;

			if (!InitBinding())
				return;

			AssociatedObject.SetBinding(dependencyProperty, binding);
		}

		private bool InitDependencyProperty()
		{
			dependencyProperty = _getDependencyPropertyFields(AssociatedObject.GetType(), PropertyName + "Property")
				.Select(field => field.GetValue(AssociatedObject) as DependencyProperty)
				.FirstOrDefault(dp => dp != null);

			return dependencyProperty != null;
		}

		private bool InitBinding()
		{
			try
			{
				var currentBindingExpression = AssociatedObject.GetBindingExpression(dependencyProperty);
				// A property with no binding cannot be refreshed; with a debugger attached this
				// pauses there, otherwise it just reports failure.
				if (currentBindingExpression == null)
				{
					if (System.Diagnostics.Debugger.IsAttached)
						System.Diagnostics.Debugger.Break();
					return false;
				}

				var currentBinding = currentBindingExpression.ParentBinding;

				binding = new System.Windows.Data.Binding
				{
					BindsDirectlyToSource = currentBinding.BindsDirectlyToSource,
					ConverterCulture = currentBinding.ConverterCulture,
					ConverterParameter = currentBinding.ConverterParameter,
					Mode = currentBinding.Mode,
					NotifyOnValidationError = currentBinding.NotifyOnValidationError,
					Path = currentBinding.Path,
					Source = currentBinding.Source,
					UpdateSourceTrigger = currentBinding.UpdateSourceTrigger,
					ValidatesOnExceptions = currentBinding.ValidatesOnExceptions
				};

				// RelativeSource and ElementName are copied only when present, unlike the other
				// settings.
				currentBinding.RelativeSource
					.Maybe(x => binding.RelativeSource = x);

				if (currentBinding.ElementName.HasValue())
				{
					binding.ElementName = currentBinding.ElementName;
				}

				// The original converter, possibly null, is kept inside the wrapper, so conversion
				// results are unchanged.
				binding.Converter = new AutoRefreshConverter(currentBinding.Converter, this, DefaultInterval ?? TimeSpan.FromSeconds(20d));

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}


		public void ScheduleRefresh(TimeSpan delay)
		{
			// Disposing the previous schedule keeps at most one refresh pending, so each
			// conversion restarts the countdown.
			subscription
				.Maybe(d => d.Dispose());

			subscription = DispatcherScheduler.Instance
				.Schedule(delay, () =>
				{
					// The callback can fire after detach, when AssociatedObject is null, and then
					// does nothing.
					if (AssociatedObject != null)
						AssociatedObject.SetBinding(dependencyProperty, binding);
				});
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			subscription
				.Maybe(d => d.Dispose());

			subscription = null;
		}



		class AutoRefreshConverter : IValueConverter
		{
			readonly IValueConverter innerConverter;
			readonly IAutoRefreshConverter autoRefreshConverter;
			readonly AutoRefreshBehavior behavior;
			readonly TimeSpan defaultInterval;

			public AutoRefreshConverter(IValueConverter innerConverter, AutoRefreshBehavior behavior, TimeSpan defaultInterval)
			{
				this.innerConverter = innerConverter;
				autoRefreshConverter = this.innerConverter as IAutoRefreshConverter;
				this.behavior = behavior;
				this.defaultInterval = defaultInterval;
			}
				
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				var result = innerConverter == null
					? value
					: innerConverter.Convert(value, targetType, parameter, culture);

				// The interval is computed from the unconverted value, not from result.
				var nextInterval = autoRefreshConverter == null
					? defaultInterval
					: autoRefreshConverter.GetNextUpdateIntervalOrDefault(value, targetType, parameter, culture, defaultInterval);

				behavior.ScheduleRefresh(nextInterval);

				return result;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (innerConverter != null)
				{
					return innerConverter.ConvertBack(value, targetType, parameter, culture);
				}

				return value;
			}
		}
	}


	public static class AutoRefreshConverterExtensions
	{
		/// <summary>
		/// Zero means no preference: with DefaultInterval unset, a zero interval yields 20 seconds.
		/// </summary>
		public static TimeSpan GetNextUpdateIntervalOrDefault(this IAutoRefreshConverter converter, object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, TimeSpan defaultValue)
		{
			var nextInterval = converter.GetNextUpdateInterval(value, targetType, parameter, culture);

			return nextInterval != TimeSpan.Zero
				? nextInterval
				: defaultValue;
		}
	}
}
