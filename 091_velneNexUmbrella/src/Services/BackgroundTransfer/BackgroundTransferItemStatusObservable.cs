/*
 * Pairs a transfer item with an observable of its transfer states, exposing both through one
 * object; subscribers are handed straight to the source, so replay and scheduling behaviour is
 * whatever that source provides.
 */
using System;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public class BackgroundTransferItemStatusObservable : IBackgroundTransferItemStatusObservable
    {
        private readonly IObservable<BackgroundTransferState> _source;

        public BackgroundTransferItemStatusObservable(
            IBackgroundTransferItem item,
            IObservable<BackgroundTransferState> source)
        {
            _source = source;
            Item = item;
        }

        public IBackgroundTransferItem Item { get; private set; }

        public IDisposable Subscribe(IObserver<BackgroundTransferState> observer)
        {
            return _source.Subscribe(observer);
        }
    }
}
