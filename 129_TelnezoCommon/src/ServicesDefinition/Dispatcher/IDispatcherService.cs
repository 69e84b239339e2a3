/*
 * Contract for running actions through a dispatcher, including UI invocation of a delegate with
 * arguments.
 */
using System;

namespace Telnezo.Common.ServicesDefinition.Dispatcher
{
    public interface IDispatcherService
    {
        void CallDispatcher(Action action);

        void InvokeUI(Action action);

        void InvokeUI(Delegate action, params object[] args);
    }
}
