/*
 * Attaches localized strings to WPF objects through an attached Key property, whose changes flow
 * out of KeyObservable. Keys set after Init and before its returned disposable is disposed are
 * queued and replayed once a service locator is available; after that each change is handled
 * immediately. Handling a key replaces a LocalizationBehavior stored in a private attached
 * property. A key string is parsed by two regexes into descriptors, each naming a target property,
 * a prefix and a resource name. SetValue looks up the text in the resource registry and writes it
 * through the descriptor, and culture changes are forwarded into the Refresh signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Presentation.Localization;
using velneNex.Umbrella.Presentation.Light;

namespace velneNex.Umbrella.Views.Localization
{
    public static class  Localization
    {
        #region Private static fields and constants

        private const RegexOptions LocalizationRegexOptions = RegexOptions.Compiled | RegexOptions.Singleline;
        /// <summary>
        /// Must stay declared above KeyProperty: static field initializers run in textual order, so
        /// moving it below would pass null to the registration.
        /// </summary>
        private static readonly DependencyPropertyObserver<string> KeyObserver = new DependencyPropertyObserver<string>();

        #endregion

        #region Updatable Dependency Properties

        
        public static IObservable<DependencyPropertyChanged<string>> KeyObservable
        {
            get { return KeyObserver; }
        }

        /// <summary>
        /// Registered with KeyObserver, so changes of this attached value reach every KeyObservable
        /// subscriber as sender plus new value.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyPropertyFactory.RegisterAttached( () => KeyProperty, default(string), KeyObserver );
        public static void SetKey(DependencyObject obj, string value)
        {
            obj.SetValue(KeyProperty, value);
        }

        public static string GetKey(DependencyObject obj)
        {
            var value = obj.GetValue(KeyProperty) as string;
            return value;
        }

       

        /// <summary>
        /// Holds the behavior built for an object's current key, so OnKeyChanged can dispose it
        /// before building a replacement.
        /// </summary>
        private static DependencyProperty LocalizationBehaviorProperty =
             DependencyProperty.RegisterAttached("LocalizationBehavior", typeof(LocalizationBehavior), typeof(DependencyObject), null);
        
        #endregion

        #region Static

        /// <summary>
        /// Field initializers, including __refresh, have already run here. The ReplaySubject keeps
        /// this one tick, so the first subscriber to Refresh receives a signal at once.
        /// </summary>
        static Localization()
        {
            __refresh.OnNext(Unit.Default);
        }

        #endregion

        /// <summary>
        /// Collects (object, key) pairs seen between Init and the disposal of its result;
        /// CompleteInit replays and then discards it.
        /// </summary>
        private static IList<Tuple<DependencyObject, string>> InitEvents
        {
            get { return Lazy.Get(ref __initEvents, () => new List<Tuple<DependencyObject, string>>()); }
        }

        internal static IObservable<Unit> Refresh
        {
            get { return __refresh; }
        }

        public static IServiceLocator ServiceLocator { get; set; }

        /// <summary>
        /// Call this early, before the service locator is ready, and dispose the returned object
        /// once it is ready. Until then key changes are only recorded, not acted on.
        /// </summary>
        public static IDisposable Init()
        {
            var initSubscription = KeyObservable.Subscribe(
                evt => InitEvents.Add(new Tuple<DependencyObject, string> { T = evt.Sender as DependencyObject, U = evt.NewValue }),
                err => Log.Error(err)
                );

            return Disposable.Create(() => CompleteInit(initSubscription));
        }

        private static void CompleteInit(IDisposable initSubscription)
        {
            // In a design tool nothing else happens: the queuing subscription stays active and
            // nothing is replayed.
            if (DesignTimeHelper.IsInDesignTool) return;
            
            // A locator assigned beforehand takes precedence; the global current locator is only a
            // fallback.
            if (ServiceLocator == null)
            {
                ServiceLocator = Microsoft.Practices.ServiceLocation.ServiceLocator.Current;
                
            }

            // The live subscription is attached before the queuing one is disposed, so no key
            // change falls into a gap between them.
            KeyObservable.Subscribe(
               evt => OnKeyChanged(evt.Sender as DependencyObject, evt.NewValue),
               err => Log.Error(err)
               );

            initSubscription.Dispose();

            // Replays queued keys in arrival order. Each failure is logged separately, so one bad
            // key does not stop the rest.
            if (__initEvents != null)
            {
                foreach (var initEvent in InitEvents)
                {
                    try
                    {
                        OnKeyChanged(initEvent.T, initEvent.U);
                    }
                    catch (Exception err)
                    {
                        Log.Error(err);
                    }
                }

                __initEvents.Clear();
                __initEvents = null;
            }

            // Each culture emission becomes a Unit pushed into __refresh, which prompts refresh
            // subscribers to re-read their strings. Subscribing the subject itself also forwards
            // completion and errors.
            var cultureChange = ServiceLocator.GetInstance<ICultureProvider>().CultureInfos.Select(_ => Unit.Default);

            cultureChange.Subscribe(__refresh);
        }



        /// <summary>
        /// Any behavior already stored is disposed before a new one is created, so an object never
        /// keeps two behaviors alive for old and new keys.
        /// </summary>
        private static void OnKeyChanged(DependencyObject obj, string newValue)
        {
            obj.GetValue(LocalizationBehaviorProperty).Maybe<LocalizationBehavior>(b => b.Dispose());

            newValue.Maybe<string>(
                key => obj.SetValue(LocalizationBehaviorProperty, new LocalizationBehavior(obj, key.ToString()))
                );

        }

        /// <summary>
        /// A buffer of one on the immediate scheduler means each new subscriber synchronously
        /// receives the latest refresh signal as it subscribes.
        /// </summary>
        private static readonly ReplaySubject<Unit> __refresh = new ReplaySubject<Unit>(1, Scheduler.Immediate);
        private static IList<Tuple<DependencyObject, string>> __initEvents;

        #region LocalizationResourceRegistry

        private static ILocalizationResourceRegistry localizationResourceRegistry;

        private static ILocalizationResourceRegistry LocalizationResourceRegistry
        {
            get
            {
                return Lazy.Get(
                    ref localizationResourceRegistry,
                    () => ServiceLocator.GetInstance<ILocalizationResourceRegistry>()
                    );
            }
        }
        #endregion

        /// <summary>
        /// A null lookup result leaves the target untouched. A leading "{}" escape is stripped, so
        /// "{}{0} items" is written as "{0} items".
        /// </summary>
        internal static void SetValue(LocalizationValueDesciptor descriptor)
        {
            var value = LocalizationResourceRegistry.GetString(descriptor.Prefix, descriptor.ResourceName);

            if (value != null)
            {
                if (value.StartsWith("{}", StringComparison.Ordinal))
                    value = value.Substring(2);

                descriptor.SetValue(value);
            }
        }


        /// <summary>
        /// Key format is prefix/[property:]name[;property[:name]]... For
        /// "Main/Header;ToolTip;Tag:Other" this yields a ToolTip descriptor named "Header_ToolTip",
        /// a Tag descriptor named "Other", and finally one for the content property named "Header".
        /// The sequence is deferred, so every enumeration parses again and builds new descriptors.
        /// </summary>
        internal static IEnumerable<LocalizationValueDesciptor> GetDescriptors(DependencyObject obj, string code)
        {
            return
                new[]{code}
                    .Select(
                        c =>
                        resourceCodeRegex.Match(c)
                        )
                    .Where(
                        match =>
                        match.Success
                    )
                    .SelectMany(
                        match =>
                        {
                        // The prefix group is mandatory in the pattern, so Captures[0] exists
                        // whenever the match succeeded.
                        var prefix = match.Groups["prefix"].Captures[0].Value;

                            // Without an explicit "property:" part, the object's
                            // ContentPropertyAttribute name is used. If that is null too, this
                            // descriptor is later dropped as null.
                            var firstProperty = match.Groups["firstProperty"].Captures.Cast<Group>().FirstOrDefault().SelectOrDefault(group => group.Value)
                                ?? GetDefaultContentPropertyName(obj);
                                                        
                        var firstName = match.Groups["firstName"].Captures[0].Value;

                        // An empty remainder splits into nothing, leaving only the first
                        // descriptor.
                        var properties = match.Groups["properties"].Captures.Cast<Group>().FirstOrDefault().SelectOrDefault(group => group.Value) ?? string.Empty;

                            return properties.Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries).Select(
                                subPropertyCode =>
                                subResourceCodeRegex.Match(subPropertyCode)
                            ).Where(
                                subMatch =>
                                subMatch.Success
                            ).Select(
                                subMatch =>
                                {
                                    var property = subMatch.Groups["property"].Captures[0].Value;

                                    // An entry without ":name" derives its resource name from the
                                    // first name, e.g. firstName "Header" and property "ToolTip"
                                    // give "Header_ToolTip".
                                    var name = subMatch.Groups["name"].Captures.Cast<Group>().FirstOrDefault().SelectOrDefault(group => group.Value)
                                    ?? "{0}_{1}".InvariantCultureFormat(firstName, property);

                                    return CreateLocalizationDescriptor(
                                        obj,
                                        property,
                                        prefix,
                                        name
                                        );
                                }
                            ).Concat(
                                CreateLocalizationDescriptor(
                                    obj,
                                    firstProperty,
                                    prefix,
                                    firstName
                                    )
                            ).Where(
                                info =>
                                info != null
                            );
                        }
                    );
        }

        /// <summary>
        /// Returns null for an empty property name or when the descriptor cannot bind to the
        /// target; GetDescriptors filters these out.
        /// </summary>
        private static LocalizationValueDesciptor CreateLocalizationDescriptor(
            DependencyObject obj,
            string propertyName,
            string prefix,
            string resourceName
            )
        {
            if (!propertyName.HasValue()) return null;

            // The second selector accepts every name, so First always finds a match. Each call
            // builds a fresh descriptor instance.
            var descriptor = descriptorSelectors.First(kpv => kpv.Key(propertyName)).Value();

            if (!descriptor.Init(
                    obj,
                    propertyName,
                    prefix,
                    resourceName
                    )
                )
                return null;

            return descriptor;
        }


        /// <summary>
        /// Singleline lets "." in the properties group also match newlines, so a multi-line
        /// remainder is still captured whole.
        /// </summary>
        private static readonly Regex resourceCodeRegex = new Regex(@"^(?<prefix>[^/]+)/((?<firstProperty>[^:;]+):)?(?<firstName>[^;]+);?(?<properties>.*)$", LocalizationRegexOptions);

        /// <summary>
        /// "Tag:Other" gives property "Tag" and name "Other"; "ToolTip" gives only the property,
        /// and the name is derived by the caller.
        /// </summary>
        private static readonly Regex subResourceCodeRegex = new Regex(@"^(?<property>[^:]+)(:(?<name>.*))?$", LocalizationRegexOptions);

        private static Dictionary<Func<string, bool>, Func<LocalizationValueDesciptor>> descriptorSelectors = new Dictionary<Func<string, bool>, Func<LocalizationValueDesciptor>>()
        {
            {propertyName => propertyName.StartsWith("@", StringComparison.OrdinalIgnoreCase), () => new AttachedPropertyLocalizationDescriptor()},
            {propertyName => true, () => new PropertyInfoLocalizationDescriptor()}
        };

        #region Log

        private static ILog _log;
        private static ILog Log
        {
            get { return Lazy.Get(ref _log, () => LogManager.GetLogger(typeof(Localization))); }
        }

        #endregion

        /// <summary>
        /// Reads the property by reflection. A string or a non-enumerable value is returned via
        /// ToString. Other enumerables are flattened recursively through each element's content
        /// property and joined with spaces, e.g. two items with content "Hello" and "World" give
        /// "Hello World". Null values and elements without a content property give "".
        /// </summary>
        public static string GetContent(object obj, string propertyName)
        {
            if (!propertyName.HasValue()) return string.Empty;

            var value = obj.Reflection().Get(propertyName);

            var list = value as IEnumerable;

            if (value == null) return string.Empty;

            if (value is string || list == null) return value.ToString();

            return string.Join(" ", list.Cast<object>().Select(o => GetContent(o, GetDefaultContentPropertyName(o))));
        }

        public static string GetDefaultContentPropertyName(object obj)
        {
            if (obj == null) return null;
            // Passing true includes attributes inherited from base types.
            var attribute =
                       obj.GetType().GetCustomAttributes(typeof (ContentPropertyAttribute), true).FirstOrDefault()
                       as ContentPropertyAttribute;
            if (attribute != null) return attribute.Name;
            return null;
        }

        

        

        #region Private housekeeping methods

        /// <summary>
        /// Calls to this method are removed from builds where DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void Break(string text)
        {

            System.Diagnostics.Debugger.Break();

        }

        #endregion  
    }

    /// <summary>
    /// Element content in XAML sets Value, and GetContent also reaches Value through this
    /// attribute.
    /// </summary>
    [ContentProperty("Value")]
    public class LocalizedString : DependencyObject
    {
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value", typeof(string), typeof(LocalizedString), new PropertyMetadata(null));

        public string Scope
        {
            get { return (string)GetValue(ScopeProperty); }
            set { SetValue(ScopeProperty, value); }
        }

        public static readonly DependencyProperty ScopeProperty = DependencyProperty.RegisterAttached("Scope", typeof(string), typeof(LocalizedString), new PropertyMetadata(null));

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>
    /// Binds to a public instance property looked up by name on the target's runtime type and
    /// writes text into it.
    /// </summary>
    internal class PropertyInfoLocalizationDescriptor : LocalizationValueDesciptor
    {
        private PropertyInfo PropertyInfo { get; set; }

        internal override bool InnerInit()
        {
            PropertyInfo = Target.GetType().GetProperty(PropertyName);

            if (PropertyInfo == null) return false;

            // An InlineCollection is accepted without a setter because InnerSetValue replaces its
            // contents instead of the property itself.
            if (!PropertyInfo.CanWrite && PropertyInfo.PropertyType != typeof(InlineCollection)) return false;

            return true;
        }

        internal override void InnerSetValue(string value)
        {
            
            // The inlines are cleared and replaced by a single Run holding the whole string.
            if (PropertyInfo.PropertyType == typeof(InlineCollection))
            {
                
                var inlines = Target.Reflection().Get(PropertyInfo.Name) as InlineCollection;

                if (inlines != null)
                {
                    inlines.Clear();
                    inlines.Add(new Run { Text = value });
                }
            }
            else
            {
                var typedValue = ConvertToPropertyType(PropertyInfo.PropertyType, value);

                try
                {
                    Target.Reflection().Set(PropertyInfo.Name, typedValue);
                }
                catch (Exception)
                {
                }
            }


        }

        /// <summary>
        /// ImageSource targets get a BitmapImage from a relative URI such as "Images/flag.png".
        /// Every other type receives the string unchanged.
        /// </summary>
        private static object ConvertToPropertyType(Type type, string value)
        {
            if (type == typeof(ImageSource))
            {
                return new BitmapImage(new Uri(value, UriKind.Relative));
            }
            return value;
        }

        /// <summary>
        /// Reads the current text back through GetContent, using the same reflection path that is
        /// used for writing.
        /// </summary>
        [Obsolete]
        public override string GetValue()
        {
            return Localization.GetContent(Target, PropertyName);
        }
    }
}
