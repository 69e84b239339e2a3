// Replaces Blend's System.Windows.Interactivity.TriggerAction<T>: an action for elements of type T.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
