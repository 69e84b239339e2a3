/*
 * Locks the phone frame while a modal popup is open and restores it afterwards. Lock hides the
 * current page's application bar and cancels back key presses, turning each one into a
 * CloseCurrent call. It also dims the frame to half opacity and disables it. Each change registers
 * an undo action in one CompositeDisposable. Unlock disposes that set, which restores the saved
 * values, and clears it so the next Lock starts fresh.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Extensions;
using System;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Views.Messaging;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using velneNex.Umbrella.Services.Messaging;
using velneNex.Umbrella.Views;

namespace velneNex.Umbrella.Views.Messaging.DisplayStrategies
{
    public class PhonePopupManager : ModalPopupManager
    {
        readonly PhoneApplicationFrame _frame;
        /// <summary>
        /// Non-null exactly while locked; holds the undo actions and the back key subscription.
        /// </summary>
        private CompositeDisposable _lockSubscription;

        public PhonePopupManager(PhoneApplicationFrame frame, IScheduler dispatcher)
            : base(dispatcher)
        {
            _frame = frame;
        }

        protected override void Lock()
        {
            // A repeated Lock does nothing, so the saved values stay the ones from before the
            // first lock, not the dimmed or disabled ones.
            if (_lockSubscription != null)
            {
                return;
            }

            _lockSubscription = new CompositeDisposable();

            // main page appbar
            var appBar = ((_frame.Content as PhoneApplicationPage).SelectOrDefault(page => page .ApplicationBar));
            if (appBar != null)
            {
                // Saved so Unlock restores it as it was; a bar that was already hidden stays
                // hidden.
                var prev = appBar.IsVisible;

                appBar.IsVisible = false;
                new DisposableAction(() => appBar.IsVisible = prev).DisposeWith(_lockSubscription);
            }

            // back handling: consume back key press and close current popup only
            _frame.ObserveBackKeyPress()
                .Do((args) => args.Cancel = true)
                    .SelectMany(_ => CloseCurrent())
                        .Subscribe(_ => { }, (e) => this.Log().Error("Subscription to back key failed", e)).DisposeWith(_lockSubscription);

            // done here, as CloseCurrent will also check ApplicationBar availability on mainwindow.
            var opacity = (_frame.Opacity);
            _frame.Opacity = 0.5;
            new DisposableAction(() => _frame.Opacity = opacity).DisposeWith(_lockSubscription);

            // lock underlying (mainwindow) UI, not sure it is usefull at this point
            var prevEnable = (_frame.IsEnabled);
            _frame.IsEnabled = false;
            new DisposableAction(() => _frame.IsEnabled = prevEnable).DisposeWith(_lockSubscription);
        }

        protected override void Unlock()
        {
            // Disposal runs each undo action; clearing the field lets Lock run again.
            _lockSubscription.SafeDispose();
            _lockSubscription = null;
        }
    }
}
