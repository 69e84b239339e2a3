// Replaces Blend's System.Windows.Interactivity.TriggerAction: an action a trigger invokes for its element.
using System;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal TriggerAction(Type associatedType)
        {
            _associatedType = associatedType;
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
                throw new InvalidOperationException("A trigger action can be attached to one element only.");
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

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
