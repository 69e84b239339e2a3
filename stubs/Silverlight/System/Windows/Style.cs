// Stands in for the phone's System.Windows.Style (Silverlight): setters applied under the element's local values.
using System;

namespace System.Windows
{
    public sealed class Style : DependencyObject
    {
        private readonly SetterBaseCollection setters = new SetterBaseCollection();

        public Style() { }

        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get { return setters; } }
        public bool IsSealed { get; private set; }

        public void Seal() { IsSealed = true; }

        internal void ApplyTo(DependencyObject target)
        {
            if (BasedOn != null) BasedOn.ApplyTo(target);
            foreach (SetterBase item in setters)
            {
                Setter setter = item as Setter;
                if (setter != null && setter.Property != null) target.SetStyleValue(setter.Property, setter.Value);
            }
        }
    }
}
