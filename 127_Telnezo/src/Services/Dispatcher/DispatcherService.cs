/*
 * Queues actions onto the application's UI dispatcher. Each method returns as soon as the action
 * is queued, without waiting for it to run.
 */
using System;
using System.Windows;
using Telnezo.Common.ServicesDefinition.Dispatcher;

namespace Telnezo.Services.Dispatcher
{
    public class DispatcherService : IDispatcherService
    {
        public void CallDispatcher(Action action)
        {
            App.Dispatcher.BeginInvoke(() => 
            {
                action.Invoke();
            });
        }

        public void InvokeUI(Action action)
        {
            App.Dispatcher.BeginInvoke(new Action(() =>
            {
                action.Invoke();
            }));
        }

        /// <summary>
        /// The delegate and its arguments go straight to BeginInvoke, which later invokes the
        /// delegate with them.
        /// </summary>
        public void InvokeUI(Delegate action, params object[] args)
        {
            App.Dispatcher.BeginInvoke(action, args);
        }
    }
}
