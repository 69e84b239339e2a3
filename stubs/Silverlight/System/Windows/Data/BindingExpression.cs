// Stands in for the phone's System.Windows.Data.BindingExpression (Silverlight): reads the binding's path from its source
// (Source, ElementName, RelativeSource, else the target's inherited DataContext) into the target property, again on
// INotifyPropertyChanged.PropertyChanged of any object on the path ("Item[key]" for an index) and on a DataContext change; TwoWay
// writes back on set, through an indexer when the path ends in [key].
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Data
{
    public sealed class BindingExpression : BindingExpressionBase
    {
        private readonly DependencyObject target;
        private readonly DependencyProperty targetProperty;
        private readonly Binding binding;
        private readonly List<INotifyPropertyChanged> notifiers = new List<INotifyPropertyChanged>();
        private readonly List<DependencyObject> dependencySources = new List<DependencyObject>();
        private bool waitingForLoad;

        internal BindingExpression(DependencyObject target, DependencyProperty targetProperty, Binding binding)
        {
            this.target = target;
            this.targetProperty = targetProperty;
            this.binding = binding;
        }

        public Binding ParentBinding { get { return binding; } }

        public object DataItem { get; private set; }

        internal bool IsUpdatingTarget { get; private set; }

        internal bool UsesDataContext
        {
            get { return binding.Source == null && string.IsNullOrEmpty(binding.ElementName) && binding.RelativeSource == null; }
        }

        /// <summary>Writes the target's value to the source (TwoWay, or Explicit bindings on the caller's word).</summary>
        public void UpdateSource()
        {
            WriteToSource(target.GetValue(targetProperty));
        }

        internal void OnTargetChanged(object value)
        {
            if (binding.Mode != BindingMode.TwoWay || binding.UpdateSourceTrigger == UpdateSourceTrigger.Explicit) return;
            WriteToSource(value);
        }

        internal void Detach()
        {
            foreach (INotifyPropertyChanged n in notifiers) n.PropertyChanged -= OnSourcePropertyChanged;
            notifiers.Clear();
            foreach (DependencyObject d in dependencySources) d.PropertyValueChanged -= OnSourceDependencyPropertyChanged;
            dependencySources.Clear();
        }

        /// <summary>Reads the source again and sets the target.</summary>
        internal void Refresh()
        {
            Detach();
            object source;
            bool resolved = ResolveSource(out source);
            DataItem = source;
            object value;
            if (!resolved || !ReadPath(source, true, out value))
            {
                SetTarget(binding.FallbackValue != null ? binding.FallbackValue : targetProperty.GetDefaultValue(), false);
                return;
            }
            if (binding.Mode == BindingMode.OneTime) Detach();
            SetTarget(value, true);
        }

        private bool ResolveSource(out object source)
        {
            source = null;
            if (binding.Source != null) { source = binding.Source; return true; }
            FrameworkElement element = target as FrameworkElement;
            if (!string.IsNullOrEmpty(binding.ElementName))
            {
                source = element != null ? element.FindName(binding.ElementName) : null;
                if (source == null && element != null && !waitingForLoad)
                {
                    waitingForLoad = true;
                    element.Loaded += OnTargetLoaded;
                }
                return source != null;
            }
            if (binding.RelativeSource != null)
            {
                if (binding.RelativeSource.Mode == RelativeSourceMode.Self) { source = target; return true; }
                if (binding.RelativeSource.Mode == RelativeSourceMode.FindAncestor && element != null)
                {
                    int level = Math.Max(1, binding.RelativeSource.AncestorLevel);
                    for (UIElement up = element.TreeParent; up != null; up = up.TreeParent)
                    {
                        if (binding.RelativeSource.AncestorType != null && binding.RelativeSource.AncestorType.IsInstanceOfType(up) && --level == 0)
                        {
                            source = up;
                            return true;
                        }
                    }
                }
                if (binding.RelativeSource.Mode == RelativeSourceMode.TemplatedParent && element != null)
                {
                    // Every element that a template built has the control as its templated parent: the template's
                    // root holds it, once the control has applied the template (at the latest when it is loaded).
                    for (UIElement up = element; up != null && source == null; up = up.TreeParent)
                        source = up is FrameworkElement ? ((FrameworkElement)up).TemplatedParent : null;
                    if (source == null && !waitingForLoad)
                    {
                        waitingForLoad = true;
                        element.Loaded += OnTargetLoaded;
                    }
                    return source != null;
                }
                return false;
            }
            if (targetProperty == FrameworkElement.DataContextProperty)
            {
                DependencyObject parent = target.InheritanceParent;
                source = parent != null ? parent.GetValue(FrameworkElement.DataContextProperty) : null;
            }
            else
            {
                source = element != null ? element.DataContext : null;
            }
            return true;
        }

        private void OnTargetLoaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)target).Loaded -= OnTargetLoaded;
            waitingForLoad = false;
            Refresh();
        }

        private string[] Segments()
        {
            string path = binding.Path != null ? binding.Path.Path : null;
            if (string.IsNullOrEmpty(path) || path == ".") return new string[0];
            List<string> segments = new List<string>();
            foreach (string part in path.Split('.'))
            {
                string rest = part.Trim();
                if (rest.StartsWith("(") && rest.EndsWith(")")) rest = rest.Substring(1, rest.Length - 2);
                int bracket = rest.IndexOf('[');
                if (bracket > 0) { segments.Add(rest.Substring(0, bracket)); rest = rest.Substring(bracket); }
                while (rest.StartsWith("["))
                {
                    int close = rest.IndexOf(']');
                    if (close < 0) break;
                    segments.Add(rest.Substring(0, close + 1));
                    rest = rest.Substring(close + 1);
                }
                if (rest.Length > 0) segments.Add(rest);
            }
            return segments.ToArray();
        }

        /// <summary>Walks the path from the source; subscribes to change notice on each object along it when asked.</summary>
        private bool ReadPath(object source, bool subscribe, out object value)
        {
            string[] segments = Segments();
            object current = source;
            for (int i = 0; i < segments.Length; i++)
            {
                if (current == null) { value = null; return false; }
                if (subscribe) Subscribe(current);
                if (!ReadMember(current, segments[i], out current)) { value = null; return false; }
            }
            value = current;
            return true;
        }

        private void Subscribe(object level)
        {
            INotifyPropertyChanged n = level as INotifyPropertyChanged;
            if (n != null && !notifiers.Contains(n))
            {
                n.PropertyChanged += OnSourcePropertyChanged;
                notifiers.Add(n);
            }
            DependencyObject d = level as DependencyObject;
            if (d != null && !dependencySources.Contains(d))
            {
                d.PropertyValueChanged += OnSourceDependencyPropertyChanged;
                dependencySources.Add(d);
            }
        }

        private static bool ReadMember(object obj, string segment, out object result)
        {
            result = null;
            Type type = obj.GetType();
            if (segment.StartsWith("["))
            {
                string index = segment.Substring(1, segment.Length - 2);
                int number;
                System.Collections.IList list = obj as System.Collections.IList;
                if (list != null && int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    if (number < 0 || number >= list.Count) return false;
                    result = list[number];
                    return true;
                }
                foreach (PropertyInfo p in type.GetProperties())
                {
                    ParameterInfo[] ps = p.GetIndexParameters();
                    if (ps.Length != 1) continue;
                    object key;
                    if (!TryConvert(index, ps[0].ParameterType, out key)) continue;
                    try { result = p.GetValue(obj, new object[] { key }); return true; }
                    catch (TargetInvocationException) { return false; }
                }
                return false;
            }
            PropertyInfo property = FindProperty(type, segment);
            if (property != null)
            {
                result = property.GetValue(obj, null);
                return true;
            }
            DependencyObject d = obj as DependencyObject;
            if (d != null)
            {
                int dot = segment.LastIndexOf('.');
                string name = dot >= 0 ? segment.Substring(dot + 1) : segment;
                FieldInfo field = FindDependencyPropertyField(type, name);
                if (field != null) { result = d.GetValue((DependencyProperty)field.GetValue(null)); return true; }
            }
            return false;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        private static FieldInfo FindDependencyPropertyField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType == typeof(DependencyProperty)) return f;
            }
            return null;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string[] segments = Segments();
            bool indexed = Array.Exists(segments, s => s.StartsWith("["));
            bool relevant = string.IsNullOrEmpty(e.PropertyName) || Array.IndexOf(segments, e.PropertyName) >= 0
                || (indexed && (e.PropertyName == "Item[]" || e.PropertyName == "Item"
                    || (e.PropertyName.StartsWith("Item[") && Array.IndexOf(segments, e.PropertyName.Substring(4)) >= 0)));
            if (relevant) Refresh();
        }

        private void OnSourceDependencyPropertyChanged(DependencyObject sender, DependencyProperty dp)
        {
            if (Array.IndexOf(Segments(), dp.Name) < 0) return;
            Refresh();
        }

        private void SetTarget(object value, bool fromSource)
        {
            if (fromSource)
            {
                if (binding.Converter != null)
                {
                    value = binding.Converter.Convert(value, targetProperty.PropertyType, binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
                }
                if (value == null && binding.TargetNullValue != null) value = binding.TargetNullValue;
                if (!string.IsNullOrEmpty(binding.StringFormat) && value != null)
                {
                    string format = binding.StringFormat;
                    value = format.Contains("{") ? string.Format(CultureInfo.CurrentCulture, format, value) : string.Format(CultureInfo.CurrentCulture, "{0:" + format + "}", value);
                }
            }
            if (value == DependencyProperty.UnsetValue) value = targetProperty.GetDefaultValue();
            object converted;
            if (!TryConvert(value, targetProperty.PropertyType, out converted)) converted = targetProperty.GetDefaultValue();
            IsUpdatingTarget = true;
            try { target.SetValueFromBinding(targetProperty, converted); }
            finally { IsUpdatingTarget = false; }
        }

        private void WriteToSource(object value)
        {
            object source;
            if (!ResolveSource(out source) || source == null) return;
            string[] segments = Segments();
            if (segments.Length == 0) return;
            object leaf;
            string[] head = new string[segments.Length - 1];
            Array.Copy(segments, head, head.Length);
            leaf = source;
            foreach (string s in head)
            {
                if (leaf == null || !ReadMember(leaf, s, out leaf)) return;
            }
            if (leaf == null) return;
            string last = segments[segments.Length - 1];
            if (last.StartsWith("["))
            {
                WriteToIndexer(leaf, last.Substring(1, last.Length - 2), value);
                return;
            }
            PropertyInfo property = FindProperty(leaf.GetType(), last);
            Type propertyType = property != null ? property.PropertyType : null;
            FieldInfo dpField = property == null && leaf is DependencyObject ? FindDependencyPropertyField(leaf.GetType(), last) : null;
            if (property == null && dpField == null) return;
            if (dpField != null) propertyType = ((DependencyProperty)dpField.GetValue(null)).PropertyType;
            if (binding.Converter != null)
            {
                value = binding.Converter.ConvertBack(value, propertyType, binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
            }
            object converted;
            if (!TryConvert(value, propertyType, out converted)) return;
            try
            {
                if (property != null)
                {
                    if (!property.CanWrite) return;
                    property.SetValue(leaf, converted, null);
                }
                else
                {
                    ((DependencyObject)leaf).SetValue((DependencyProperty)dpField.GetValue(null), converted);
                }
            }
            catch (TargetInvocationException e)
            {
                FrameworkElement element = target as FrameworkElement;
                if (element != null && binding.NotifyOnValidationError)
                {
                    element.RaiseBindingValidationError(new System.Windows.Controls.ValidationErrorEventArgs(e.InnerException, System.Windows.Controls.ValidationErrorEventAction.Added));
                }
                if (!binding.ValidatesOnExceptions) throw;
            }
        }

        /// <summary>A TwoWay path that ends in an index, [key], writes through the source's one-parameter indexer.</summary>
        private void WriteToIndexer(object leaf, string index, object value)
        {
            foreach (PropertyInfo p in leaf.GetType().GetProperties())
            {
                ParameterInfo[] ps = p.GetIndexParameters();
                if (ps.Length != 1 || !p.CanWrite) continue;
                object key;
                if (!TryConvert(index, ps[0].ParameterType, out key)) continue;
                if (binding.Converter != null)
                {
                    value = binding.Converter.ConvertBack(value, p.PropertyType, binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
                }
                object converted;
                if (!TryConvert(value, p.PropertyType, out converted)) return;
                p.SetValue(leaf, converted, new object[] { key });
                return;
            }
        }

        internal static bool TryConvert(object value, Type type, out object result)
        {
            result = value;
            if (type == null || type == typeof(object)) return true;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value)) return true;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (underlying == typeof(string)) { result = Convert.ToString(value, CultureInfo.CurrentCulture); return true; }
                if (typeof(ImageSource).IsAssignableFrom(underlying) && (value is string || value is Uri))
                {
                    Uri uri = value as Uri ?? new Uri((string)value, UriKind.RelativeOrAbsolute);
                    result = new BitmapImage(uri);
                    return true;
                }
                if (underlying == typeof(Uri) && value is string) { result = new Uri((string)value, UriKind.RelativeOrAbsolute); return true; }
                if (underlying.IsEnum)
                {
                    result = value is string ? Enum.Parse(underlying, (string)value, true) : Enum.ToObject(underlying, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    result = Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
                    return true;
                }
                TypeConverter converter = TypeDescriptor.GetConverter(underlying);
                if (converter != null && converter.CanConvertFrom(value.GetType()))
                {
                    result = converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                    return true;
                }
            }
            catch (FormatException) { }
            catch (InvalidCastException) { }
            catch (OverflowException) { }
            catch (ArgumentException) { }
            catch (NotSupportedException) { }
            result = null;
            return false;
        }
    }
}
