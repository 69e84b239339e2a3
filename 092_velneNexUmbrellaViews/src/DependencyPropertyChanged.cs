/*
 * Carries one property change's sender and its old and new values; only this assembly can create
 * or fill one.
 */
namespace velneNex.Umbrella.Views
{
    public class DependencyPropertyChanged<T>
    {
        internal DependencyPropertyChanged()
        {
        }

        public T OldValue { get; internal set; }

        public T NewValue { get; internal set; }

        public object Sender { get; internal set; }
    }
}
