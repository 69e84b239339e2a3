// Replaces Blend's System.Windows.Interactivity.TriggerBase: something on an element that invokes its actions.
namespace System.Windows.Interactivity
{
    public abstract class TriggerBase : DependencyObject
    {
        private readonly TriggerActionCollection _actions = new TriggerActionCollection();

        public TriggerActionCollection Actions
        {
            get { return _actions; }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            _actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            _actions.Detach();
            AssociatedObject = null;
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in _actions)
            {
                action.CallInvoke(parameter);
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
