/*
 * Extension methods that bind a target dependency property to a source, either by a path string or
 * by a lambda selecting the source's DependencyProperty field. In the lambda case, the field name
 * minus "Property" becomes the path. Every overload ends in the five-argument path overload, which
 * builds the Binding, applies it through BindingOperations and returns it.
 */
namespace velneNex.Umbrella.Extensions
{
    using System;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Data;
    using Views;

    public static class DependencyPropertyExtensions
    {
        public static Binding Bind(this DependencyObject target, DependencyProperty targetProperty, DependencyObject source, Expression<Func<DependencyProperty>> sourcePropertySelector)
        {
            // The selector overloads default to OneWay, while the path overloads default to
            // TwoWay.
            return target.Bind(targetProperty, source, sourcePropertySelector, BindingMode.OneWay);
        }
        public static Binding Bind(this DependencyObject target, DependencyProperty targetProperty, DependencyObject source, Expression<Func<DependencyProperty>> sourcePropertySelector, BindingMode mode)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (sourcePropertySelector == null) throw new ArgumentNullException("sourcePropertySelector");

            // For example, () => IsOpenProperty yields the path "IsOpen". Any member whose name
            // ends in "Property" is accepted here, field or not.
            var property = sourcePropertySelector.GetPropertyName();
            return target.Bind(targetProperty, source, property, mode);
        }

        public static Binding Bind(this DependencyObject target, DependencyProperty targetProperty, object source, string path)
        {
            return target.Bind(targetProperty, source, path, BindingMode.TwoWay);
        }
        public static Binding Bind(this DependencyObject target, DependencyProperty targetProperty, object source, string path, BindingMode mode)
        {
            // A null source or path throws before any binding is attached.
            if (source == null) throw new ArgumentNullException("source");
            if (path == null) throw new ArgumentNullException("path");

            var binding = new Binding
                          {
                              Path = new PropertyPath(path),
                              Mode = mode,
                              Source = source
                          };

            BindingOperations.SetBinding(target, targetProperty, binding);

            return binding;
        }

        internal static string GetPropertyName(this Expression<Func<DependencyProperty>> propertySelector)
        {
            var member = propertySelector.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("You must pass a lambda selector of type ()=>MyDependencyProperty", "propertySelector");
            }

            var property = member.Member.Name;
            // Uses an ordinal comparison. The length test rejects a bare "Property", which would
            // strip to an empty path, and a bad name throws a plain Exception rather than
            // ArgumentException.
            if (!property.EndsWith("Property", StringComparison.Ordinal) || property.Length < 9)
            {
                throw new Exception("The property name MUST end with 'Property'.");
            }
            property = property.Substring(0, property.Length - 8);

            return property;
        }
    }
}
