/*
 * Disposable view model around one asynchronously fetched value: Fetch is a command, while State,
 * Value and Error are streams, and Clear and ViewInitialized act on it.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    using System;
    using System.Windows.Input;

    public interface IAsyncValueViewModel : IDisposable
    {
        IObservable<AsyncValueDataState> State { get; }

        ICommand Fetch { get; }

        IObservable<ValueContext> Value { get; }

        IObservable<Exception> Error { get; }

        void ViewInitialized();

        string Name { get; }

        bool IsDisposed { get; }

        void Clear();
    }
}
