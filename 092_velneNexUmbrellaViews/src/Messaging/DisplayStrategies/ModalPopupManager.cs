/*
 * Keeps a stack of modal popups on the dispatcher scheduler so that only the newest open one is
 * visible. Opening a popup hides every earlier one, and closing one reveals the most recent
 * remaining popup. Subclasses supply Lock and Unlock: Lock runs on every Open, and Unlock runs
 * only when the last popup closes. For example, opening A then B leaves A hidden and B visible;
 * closing B shows A again, and closing A calls Unlock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Messaging.DisplayStrategies
{
    public abstract class ModalPopupManager : IPopupManager
    {
        private readonly IScheduler _dispatcher;

        protected readonly List<PopupDisplayStrategy> Popups = new List<PopupDisplayStrategy>();

        protected ModalPopupManager(IScheduler dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public IAsyncValue<Unit> Open(PopupDisplayStrategy popup)
        {
            return AsyncValue.DeferredStart(() =>
            {
                // The lock keeps the list and the popups' modes consistent across each step.
                lock (Popups)
                {
                    Lock();

                    this.Popups.ForEach(p => p.Mode = PopupDisplayStrategy.DisplayMode.Hidden);
                    this.Popups.Add(popup);
                    popup.Mode = PopupDisplayStrategy.DisplayMode.Visible;
                }
                return Unit.Default;
            }, _dispatcher);
        }

        public IAsyncValue<Unit> Close(PopupDisplayStrategy popup)
        {
            return AsyncValue.DeferredStart(() =>
            {
                lock (Popups)
                {
                    InnerClose(popup);
                }
                return Unit.Default;
            }, _dispatcher);
        }

        public IAsyncValue<Unit> CloseCurrent()
        {
            return AsyncValue.DeferredStart(() =>
            {
                lock (Popups)
                {
                    // First throws if no popup is visible, including when the list is empty.
                    InnerClose(Popups.First(p => p.Mode == PopupDisplayStrategy.DisplayMode.Visible));
                }
                return Unit.Default;
            }, _dispatcher);
        }

        private void InnerClose(PopupDisplayStrategy popup)
        {
            popup.Mode = PopupDisplayStrategy.DisplayMode.Closed;
            Popups.Remove(popup);

            if (Popups.Count > 0)
            {
                // A visible popup is left alone, so closing a hidden popup does not change which
                // one is shown.
                if (Popups.None(p => p.Mode == PopupDisplayStrategy.DisplayMode.Visible))
                {
                    Popups.Last().Mode = PopupDisplayStrategy.DisplayMode.Visible;
                }
            }
            else
            {
                Unlock();
            }
        }

        protected abstract void Lock();
        protected abstract void Unlock();
    }
}
