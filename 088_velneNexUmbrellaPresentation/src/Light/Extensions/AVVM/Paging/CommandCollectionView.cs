/*
 * Runs a command each time the current item changes, passing the new item if it is non-null and
 * the command accepts it, before telling CurrentChanged listeners.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.AVVM.Paging
{
    using System;
    using System.Reactive.Concurrency;
    using System.Windows.Input;

    public class CommandCollectionView<T> : CollectionView<T>
        where T : class
    {
        public ICommand Command { get; private set; }

        public CommandCollectionView(IScheduler dispatcherScheduler, ICommand command, bool isAutoUnselectEnabled)
            : base(dispatcherScheduler, isAutoUnselectEnabled)
        {
            Command = command;
        }

        protected override void OnCurrentChanged(object snd, EventArgs e)
        {
            if (Command != null)
            {
                // Current is read rather than CurrentItem, so the command still gets the item when
                // auto-unselect hides it.
                T t = this.Current;
                if (t != null && Command.CanExecute(t))
                {
                    Command.Execute(t);
                }
            }
            base.OnCurrentChanged(snd, e);
        }
    }
}
