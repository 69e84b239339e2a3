// Replaces Blend's System.Windows.Interactivity.Behavior: behaviour added to one element, told when it is attached and detached.
using System;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected Type AssociatedType
        {
            get { return _associatedType; }
        }

        protected DependencyObject AssociatedObject
        {
            get { return _associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, _associatedObject))
            {
                return;
            }
            if (_associatedObject != null)
            {
                throw new InvalidOperationException("A behavior can be attached to one element only.");
            }
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(GetType().Name + " cannot be attached to a " + dependencyObject.GetType().Name + ".");
            }
            _associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            _associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
