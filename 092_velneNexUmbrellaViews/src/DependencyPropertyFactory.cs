/*
 * Registers WPF dependency or attached properties from a lambda that selects the static field
 * meant to hold the result. Every public overload funnels into InternalPropertyFactory, which
 * reads the field from the expression tree. The name is the field name minus its "Property"
 * suffix, the value type is T, and the owner is the field's declaring type. The overloads differ
 * only in the PropertyMetadata they pass, and a null callback or observer falls back to metadata
 * with just the default value.
 */
namespace velneNex.Umbrella.Views
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;

    [Obsolete("Do not use DependencyPropertyFactory (performance issues related to the use of reflection, and memory leaks)")]
    public static class DependencyPropertyFactory
    {
        /// <summary>
        /// No default means no metadata is passed, so WPF uses the default of typeof(T).
        /// </summary>
        public static DependencyProperty Register<T>(Expression<Func<DependencyProperty>> propertySelector)
        {
            return InternalPropertyFactory<T>(propertySelector, null, false);
        }

        public static DependencyProperty RegisterAttached<T>(Expression<Func<DependencyProperty>> propertySelector)
        {
            return InternalPropertyFactory<T>(propertySelector, null, true);
        }

        public static DependencyProperty Register<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue)
        {
            return InternalRegister<T>(propertySelector, defaultValue, false);
        }
        public static DependencyProperty RegisterAttached<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue)
        {
            return InternalRegister<T>(propertySelector, defaultValue, true);
        }

        /// <summary>
        /// Wraps the default in metadata with no changed callback. The callback overloads also end
        /// here when handed a null callback.
        /// </summary>
        private static DependencyProperty InternalRegister<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, bool isAttachedProperty)
        {
            return InternalPropertyFactory<T>(propertySelector, new PropertyMetadata(defaultValue), isAttachedProperty);
        }

        public static DependencyProperty Register<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object> callback)
        {
            return InternalRegister<T>(propertySelector, defaultValue, callback, false);
        }
        public static DependencyProperty RegisterAttached<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object> callback)
        {
            return InternalRegister(propertySelector, defaultValue, callback, true);
        }
        private static DependencyProperty InternalRegister<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object> callback, bool isAttachedProperty)
        {
            if (callback == null)
            {
                return InternalRegister(propertySelector, defaultValue, isAttachedProperty);
            }

            // The change arguments are dropped, so this callback learns only which object changed.
            var metadata = new PropertyMetadata(defaultValue, (obj, e) => { callback(obj); });

            return InternalPropertyFactory<T>(propertySelector, metadata, isAttachedProperty);
        }

        public static DependencyProperty Register<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object, T> callback)
        {
            return InternalRegister<T>(propertySelector, defaultValue, callback, false);
        }
        public static DependencyProperty RegisterAttached<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object, T> callback)
        {
            return InternalRegister(propertySelector, defaultValue, callback, true);
        }
        private static DependencyProperty InternalRegister<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object, T> callback, bool isAttachedProperty)
        {
            if (callback == null)
            {
                return InternalRegister(propertySelector, defaultValue, isAttachedProperty);
            }

            // A null new value reaches the callback as default(T) instead of failing the unboxing
            // cast, e.g. 0 for an int property.
            var metadata = new PropertyMetadata(defaultValue, (obj, e) => { callback(obj, (T)(e.NewValue ?? default(T))); });

            return InternalPropertyFactory<T>(propertySelector, metadata, isAttachedProperty);
        }

        public static DependencyProperty Register<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object, T, T> callback)
        {
            return InternalRegister<T>(propertySelector, defaultValue, callback, false);
        }
        public static DependencyProperty RegisterAttached<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object, T, T> callback)
        {
            return InternalRegister(propertySelector, defaultValue, callback, true);
        }
        private static DependencyProperty InternalRegister<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, Action<object, T, T> callback, bool isAttachedProperty)
        {
            if (callback == null)
            {
                return InternalRegister(propertySelector, defaultValue, isAttachedProperty);
            }

            // Old and new values get the same null-to-default(T) substitution and reach the
            // callback in the order sender, old, new.
            var metadata = new PropertyMetadata(
                defaultValue,
                (obj, e) => { callback(obj, (T) (e.OldValue ?? default(T)), (T) (e.NewValue ?? default(T))); });

            return InternalPropertyFactory<T>(
                propertySelector,
                metadata,
                isAttachedProperty);
        }

        public static DependencyProperty Register<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, DependencyPropertyObserver<T> dependencyObserver)
        {
            return InternalRegister<T>(propertySelector, defaultValue, dependencyObserver, false);
        }
        public static DependencyProperty RegisterAttached<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, DependencyPropertyObserver<T> dependencyObserver)
        {
            return InternalRegister(propertySelector, defaultValue, dependencyObserver, true);
        }

        private static DependencyProperty InternalRegister<T>(Expression<Func<DependencyProperty>> propertySelector, T defaultValue, DependencyPropertyObserver<T> dependencyObserver, bool isAttachedProperty)
        {
            if (dependencyObserver == null)
            {
                return InternalRegister(propertySelector, defaultValue, isAttachedProperty);
            }

            // OnNext is called through the IObserver interface because
            // DependencyPropertyObserver<T> implements it explicitly. Each change becomes a
            // DependencyPropertyChanged carrying the sender and the old and new values cast
            // straight to T.
            var metadata = new PropertyMetadata(
                defaultValue,
                (obj, e) =>
                {
                    ((IObserver<DependencyPropertyChanged<T>>)dependencyObserver).OnNext(
                        new DependencyPropertyChanged<T>
                        {
                            Sender = obj,
                            OldValue = (T) e.OldValue,
                            NewValue = (T) e.NewValue
                        });
                });

            return InternalPropertyFactory<T>(propertySelector, metadata, isAttachedProperty);
        }

        /// <summary>
        /// Only inspects the expression tree and never compiles or runs it, so the call can sit in
        /// the initializer of the very field it selects.
        /// </summary>
        private static DependencyProperty InternalPropertyFactory<T>(Expression<Func<DependencyProperty>> propertySelector, PropertyMetadata metadata, bool isAttachedProperty)
        {
            // The checks narrow the selector step by step: it must be a member access to a static
            // field typed DependencyProperty. Any other shape throws ArgumentException naming
            // propertySelector.
            var member = propertySelector.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("You must pass a lambda selector of type ()=>MyDependencyProperty", "propertySelector");
            }

            var field = member.Member as FieldInfo;
            if (field == null)
            {
                throw new ArgumentException("The matched member must be a field", "propertySelector");
            }

            if (!field.IsStatic)
            {
                throw new ArgumentException("The matched member must be static", "propertySelector");
            }

            if (field.FieldType != typeof(DependencyProperty))
            {
                throw new ArgumentException("The selected property must be of type DependencyProperty, not " + field.FieldType.FullName, "propertySelector");
            }

            var declaringType = member.Member.DeclaringType;
            var property = member.Member.Name;

            // The length test rejects a field named just "Property", which would leave an empty
            // name. "TitleProperty" becomes "Title" once the eight-character suffix is cut.
            if (!property.EndsWith("Property") || property.Length < 9)
            {
                throw new Exception("The property name MUST end with 'Property'.");
            }
            property = property.Substring(0, property.Length - 8);

            // DependencyProperty.Register and RegisterAttached throw if the owner type already has
            // a property registered under that name.
            return !isAttachedProperty
                ? DependencyProperty.Register(property, typeof(T), declaringType, metadata)
                : DependencyProperty.RegisterAttached(property, typeof(T), declaringType, metadata);
        }
    }
}
