/*
 * Shows a view in a Popup that an IPopupManager stacks with other popups. ShowAndWaitForExit gets
 * the popup from the provider and stores it. It then asks the manager to open this strategy, which
 * sets Mode to Visible. It completes when the popup closes for a reason other than being hidden
 * under a newer popup, and then asks the manager to close it. Mode maps the manager's display
 * states onto the popup's IsOpen and the _isHidden flag.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Controls.Primitives;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Messaging.DisplayStrategies
{
    public class PopupDisplayStrategy : IAsyncMessaginServiceDisplayStrategy
    {
        public enum DisplayMode
        {
            Visible,
            Hidden,
            Closed
        }

        private readonly IPopupManager _popupManager;
        private readonly IAsyncValue<Popup> _popupProvider;
        private readonly IScheduler _backgroundScheduler;

        private Popup _popup;
        /// <summary>
        /// Set while the manager has hidden this popup, so the IsOpen change that hiding causes
        /// does not end the wait.
        /// </summary>
        private bool _isHidden;
        private DisplayMode _mode;

        public PopupDisplayStrategy(
            IPopupManager popupManager,
            IAsyncValue<Popup> popupProvider,
            IScheduler backgroundScheduler)
        {
            _popupManager = popupManager;
            _popupProvider = popupProvider;
            _backgroundScheduler = backgroundScheduler;
        }

        public IAsyncValue<Unit> ShowAndWaitForExit()
        {
            // Each instance shows once; after a popup has been provided, a second call fails on
            // the background scheduler.
            if (_popup != null)
            {
                return Observable.Throw<Unit>(new InvalidOperationException("Cannot open popup twice."), _backgroundScheduler).AsAsyncValue();
            }
            // The manager receives this strategy and drives it through the Mode setter, so _popup
            // must be set before Open runs.
            return
                (
                    from popup in _popupProvider.Do(p => { _popup = p; })
                    from _ in _popupManager.Open(this).Select(_1 => popup)
                    from __ in popup.ObserveClosed().Where(_1 => !_isHidden).Take(1, _backgroundScheduler)
                    select Unit.Default
                )
                    .Finally(() => _popupManager.Close(this).Subscribe(_ => { }, e => this.Log().Error("Failed to close popup.", e)))
                    .AsAsyncValue();
        }

        public DisplayMode Mode
        {
            get { return _mode; }
            set
            {
                // The field is stored before the switch, so it holds the new value even if a case
                // throws.
                _mode = value;
                switch (value)
                {
                    case DisplayMode.Visible:
                        // Visible is reachable only after ShowAndWaitForExit has stored a popup.
                        if (_popup == null)
                        {
                            throw new InvalidOperationException("You must use ShowAndWaitForExit");
                        }
                        _popup.IsOpen = true;
                        _isHidden = false;
                        break;
                    case DisplayMode.Hidden:
                        _isHidden = true;
                        _popup.IsOpen = false;
                        break;
                    case DisplayMode.Closed:
                        _isHidden = false;
                        // Closed may arrive before any popup was provided, so the popup is touched
                        // only if it exists.
                        _popup.Maybe(p => p.IsOpen = false);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }
    }
}
