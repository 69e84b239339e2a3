// Stand-in for the phone's Windows.UI.Xaml.DependencyProperty (Windows Runtime XAML).
using System;

namespace Windows.UI.Xaml
{
    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata;
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        public PropertyMetadata GetMetadata(Type forType)
        {
            return Metadata;
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata);
        }
    }
}
