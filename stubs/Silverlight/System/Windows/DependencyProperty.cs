// Stands in for the phone's System.Windows.DependencyProperty (Silverlight): a registered property key with its metadata.
using System;
using System.Collections.Generic;

namespace System.Windows
{
    public class DependencyProperty
    {
        public static readonly object UnsetValue = new NamedObject("DependencyProperty.UnsetValue");

        private static readonly List<DependencyProperty> inherited = new List<DependencyProperty>();
        private readonly PropertyMetadata metadata;

        internal static DependencyProperty[] InheritedProperties { get { lock (inherited) return inherited.ToArray(); } }

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool isAttached)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            IsAttached = isAttached;
            this.metadata = metadata ?? new PropertyMetadata();
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        public bool IsAttached { get; private set; }

        /// <summary>Whether the value flows down the element tree when not set locally (DataContext, FontSize...).</summary>
        internal bool Inherits { get; set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal static DependencyProperty RegisterInherited(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            DependencyProperty dp = new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
            dp.Inherits = true;
            lock (inherited) inherited.Add(dp);
            return dp;
        }

        public PropertyMetadata GetMetadata(Type forType)
        {
            return metadata;
        }

        internal object GetDefaultValue()
        {
            object value = metadata.DefaultValue;
            if (value == UnsetValue || (value == null && PropertyType.IsValueType && Nullable.GetUnderlyingType(PropertyType) == null))
            {
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
            return value;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }

        private sealed class NamedObject
        {
            private readonly string name;
            public NamedObject(string name) { this.name = name; }
            public override string ToString() { return name; }
        }
    }
}
