/*
 * Attached properties that push each value from an observable, set as Value, into the dependency
 * property of the element named by Name. Setting Name or Value to a non-null value disposes the
 * element's current subscription and builds a new one, stored in the private Subscription attached
 * property. The target property is found by reflection, values pass through an optional Converter,
 * and errors can write ErrorValue or the output of ErrorConverter. Subscribing runs on the
 * element's Dispatcher after an optional SuscriptionDelay and goes through SubscribeToElement,
 * which ties it to the element and logs any error.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using velneNex.Umbrella.Extensions;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Controls
{
    public class ObservableBinding
    {

        /// <summary>
        /// Holds the target property name without its suffix: "Text" makes InnerSubscribe look up a
        /// member called "TextProperty".
        /// </summary>
        public static readonly DependencyProperty NameProperty =
        DependencyProperty.RegisterAttached(
            "Name",
            typeof(string),
            typeof(ObservableBinding),
            new PropertyMetadata(null, OnNameChanged));

        /// <summary>
        /// Holds the source; InnerSubscribe turns it into an IObservable&lt;object&gt; with Coerse.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
        DependencyProperty.RegisterAttached(
        "Value",
        typeof(object),
        typeof(ObservableBinding),
        new PropertyMetadata(null, OnValueChanged));

        /// <summary>
        /// Written to the target before subscribing, but only when Options includes
        /// UseDefaultValue.
        /// </summary>
        public static readonly DependencyProperty DefaultValueProperty =
        DependencyProperty.RegisterAttached(
        "DefaultValue",
        typeof(object),
        typeof(ObservableBinding),
        new PropertyMetadata(null));

        /// <summary>
        /// Written on error when UseErrorValue is set and no ErrorConverter is present.
        /// </summary>
        public static readonly DependencyProperty ErrorValueProperty =
        DependencyProperty.RegisterAttached(
        "ErrorValue",
        typeof(object),
        typeof(ObservableBinding),
        new PropertyMetadata(null));

        /// <summary>
        /// Delay before subscribing; null is treated as TimeSpan.Zero.
        /// </summary>
        public static readonly DependencyProperty SuscriptionDelayProperty =
        DependencyProperty.Register(
        "SuscriptionDelay",
        typeof(TimeSpan?),
        typeof(ObservableBinding),
        new PropertyMetadata(null));

        public static readonly DependencyProperty ConverterProperty =
        DependencyProperty.RegisterAttached(
        "Converter",
        typeof(object),
        typeof(ObservableBinding),
        new PropertyMetadata(null));

        public static readonly DependencyProperty ErrorConverterProperty =
        DependencyProperty.RegisterAttached(
        "ErrorConverter",
        typeof(object),
        typeof(ObservableBinding),
        new PropertyMetadata(null));

        public static readonly DependencyProperty ConverterParameterProperty =
        DependencyProperty.RegisterAttached(
        "ConverterParameter",
        typeof(object),
        typeof(ObservableBinding),
        null);

        /// <summary>
        /// Defaults to Default (UseDefaultValue | UseErrorValue = 6), so
        /// ResubscribeOnLoadEvenIfCompleted is off unless set.
        /// </summary>
        public static readonly DependencyProperty OptionsProperty =
        DependencyProperty.RegisterAttached(
        "Options",
        typeof(ObservableBindingOptions),
        typeof(ObservableBinding),
        new PropertyMetadata(ObservableBindingOptions.Default));

        /// <summary>
        /// Keeps the live subscription per element so the next Name or Value change can dispose it
        /// before replacing it.
        /// </summary>
        private static readonly DependencyProperty SubscriptionProperty =
        DependencyProperty.RegisterAttached(
        "Subscription",
        typeof(IDisposable),
        typeof(ObservableBinding),
        new PropertyMetadata(null));

        /// <summary>
        /// Flatten follows BaseType links and stops at the type whose base is DependencyObject.
        /// After Reverse, the first type declaring a public member with the given name supplies the
        /// DependencyProperty. It returns null when none does.
        /// </summary>
        private static readonly Func<Type, string, DependencyProperty> _getProperty = new Func<Type, string, DependencyProperty>((type, propertyName) =>
            type
                .Flatten<Type>(t => (t.GetTypeInfo().BaseType == typeof(DependencyObject)) ? null : t.GetTypeInfo().BaseType)
                .Reverse()
                .Select(t => (MemberInfo)t.GetField(propertyName) ?? t.GetProperty(propertyName))
                .Where(p => (p != null))
                .Select(GetDependencyPropertyValue)
                .FirstOrDefault())
            .AsLockedMemoized();

		/// <summary>
		/// Reads a static field or property value as a DependencyProperty. Only these two member
		/// kinds reach it, because the lookup calls only GetField and GetProperty.
		/// </summary>
		private static DependencyProperty GetDependencyPropertyValue(MemberInfo f)
		{
			if(f is FieldInfo)
			{
				return (DependencyProperty)(f as FieldInfo).GetValue(null);
			}
			if(f is PropertyInfo)
			{
				return (DependencyProperty)(f as PropertyInfo).GetValue(null, null);
			}
			throw new InvalidOperationException("MemberInfo type {0} is not supported".InvariantCultureFormat((f).GetType()));
		}

        public static string GetName(FrameworkElement obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        public static void SetName(FrameworkElement obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }

        public static object GetValue(FrameworkElement obj)
        {
            return (object)obj.GetValue(ValueProperty);
        }

        public static void SetValue(FrameworkElement obj, object value)
        {
            obj.SetValue(ValueProperty, value);
        }

        public static object GetDefaultValue(DependencyObject obj)
        {
            return obj.GetValue(DefaultValueProperty);
        }

        public static void SetDefaultValue(DependencyObject obj, object value)
        {
            obj.SetValue(DefaultValueProperty, value);
        }

        public static object GetErrorValue(DependencyObject obj)
        {
            return obj.GetValue(ErrorValueProperty);
        }

        /// <summary>
        /// The exception itself is the value passed to the converter, with null target type and
        /// parameter. The direct cast means ErrorConverter must be null or an IValueConverter.
        /// </summary>
        private static object InternalGetErrorValue(DependencyObject obj, Exception exc)
        {
            var converter = (IValueConverter)GetErrorConverter(obj);

            return (converter != null) ?
                converter.Convert(exc, null, null, System.Globalization.CultureInfo.CurrentUICulture) :
                obj.GetValue(ErrorValueProperty);
        }

        public static void SetErrorValue(DependencyObject obj, object value)
        {
            obj.SetValue(ErrorValueProperty, value);
        }

        public static TimeSpan? GetSuscriptionDelay(FrameworkElement obj)
        {
            return (TimeSpan?)obj.GetValue(SuscriptionDelayProperty);
        }

        public static void SetSuscriptionDelay(FrameworkElement obj, TimeSpan? value)
        {
            obj.SetValue(SuscriptionDelayProperty, value);
        }

        public static object GetConverter(FrameworkElement obj)
        {
            return obj.GetValue(ConverterProperty);
        }

        public static void SetConverter(FrameworkElement obj, object value)
        {
            obj.SetValue(ConverterProperty, value);
        }

        public static object GetErrorConverter(DependencyObject obj)
        {
            return obj.GetValue(ErrorConverterProperty);
        }

        public static void SetErrorConverter(DependencyObject obj, object value)
        {
            obj.SetValue(ErrorConverterProperty, value);
        }

        public static object GetConverterParameter(FrameworkElement obj)
        {
            return obj.GetValue(ConverterParameterProperty);
        }

        public static void SetConverterParameter(FrameworkElement obj, object value)
        {
            obj.SetValue(ConverterParameterProperty, value);
        }

        public static ObservableBindingOptions GetOptions(FrameworkElement obj)
        {
            return (ObservableBindingOptions)obj.GetValue(OptionsProperty);
        }

        public static void SetOptions(FrameworkElement obj, ObservableBindingOptions value)
        {
            obj.SetValue(OptionsProperty, value);
        }

        private static IDisposable GetSubscription(FrameworkElement obj)
        {
            return obj.GetValue(SubscriptionProperty) as IDisposable;
        }

        private static void SetSubscription(FrameworkElement obj, IDisposable value)
        {
            obj.SetValue(SubscriptionProperty, value);
        }

        /// <summary>
        /// Only non-null values start a resubscribe; a null Name leaves the stored subscription
        /// untouched.
        /// </summary>
        private static void OnNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                Subscribe((FrameworkElement)sender);
            }
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                Subscribe((FrameworkElement)sender);
            }
        }

        /// <summary>
        /// The old subscription is disposed before the new one is stored, so an earlier observable
        /// cannot keep writing to the same property.
        /// </summary>
        private static void Subscribe(FrameworkElement target)
        {
            GetSubscription(target).SafeDispose();
            SetSubscription(target, InnerSubscribe(target));
        }

        /// <summary>
        /// Returns null when Name is empty, when no matching property exists, or when Value gives
        /// no observable. In each case Subscribe stores null.
        /// </summary>
        private static IDisposable InnerSubscribe(FrameworkElement target)
        {
            var options = GetOptions(target);
            var propertyName = GetName(target);

            if (propertyName.IsNullOrEmpty())
            {
                return null;
            }

            var property = _getProperty(target.GetType(), propertyName + "Property");

            if (property == null)
            {
                return null;
            }

            // The default is written before the observable check, so it is applied even when Value
            // turns out to be unusable.
            if ((options & ObservableBindingOptions.UseDefaultValue) == ObservableBindingOptions.UseDefaultValue)
            {
                SetPropertyValue(target, property, GetDefaultValue(target));
            }

            var observable = GetValue(target).Coerse<object>();

            if (observable == null)
            {
                return null;
            }

            var useError = (options & ObservableBindingOptions.UseErrorValue) == ObservableBindingOptions.UseErrorValue;

            // Maps the flags: without ResubscribeOnLoadEvenIfCompleted the element options are
            // StartLoaded (1), and with it they are Default (3). So the default Options of 6
            // yields StartLoaded.
            if ((options & ObservableBindingOptions.ResubscribeOnLoadEvenIfCompleted) != ObservableBindingOptions.ResubscribeOnLoadEvenIfCompleted)
            {
                return InnerSubscribe(observable, target, property, useError, SubscribeToElementOptions.StartLoaded);
            }
            else
            {
                return InnerSubscribe(observable, target, property, useError, SubscribeToElementOptions.Default);
            }
        }

        /// <summary>
        /// Scheduling on the element's dispatcher with the delay means the subscription and every
        /// property write happen on the UI thread. The disposable from Schedule covers both the
        /// pending delay and the subscription it returns. Errors still reach the logging handler
        /// after Do has optionally written the error value.
        /// </summary>
        private static IDisposable InnerSubscribe(IObservable<object> observable, FrameworkElement target, DependencyProperty property, bool useError, SubscribeToElementOptions options)
        {
            var scheduler = new DispatcherScheduler(target.Dispatcher).AsSafe();

            return scheduler
                .Schedule<object>(null, GetSuscriptionDelay(target) ?? TimeSpan.Zero,
                    (s, _) => observable
                        .ObserveOn(s)
                        .Do(
                            newValue => SetPropertyValue(target, property, newValue),
                            e => { if (useError) { SetPropertyValue(target, property, InternalGetErrorValue(target, e)); } })
                        .SubscribeToElement(target, __ => { }, ex => LogManager.GetLogger(typeof(ObservableBinding)).Error(ex), () => { }, options));
        }

        /// <summary>
        /// A Converter that is not an IValueConverter is treated as absent by the as-cast, and the
        /// raw value is stored. Otherwise Convert gets ConverterParameter, a null target type and
        /// CurrentUICulture.
        /// </summary>
        private static void SetPropertyValue(FrameworkElement target, DependencyProperty property, object newValue)
        {
            target.SetValue(property, (GetConverter(target) as IValueConverter).SelectOrDefault(c => c.Convert(newValue, null, GetConverterParameter(target), System.Globalization.CultureInfo.CurrentUICulture), newValue));
        }
    }
}
