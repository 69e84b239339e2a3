/*
 * Ties an internal TransferItem to the item exposed to callers and keeps its latest transfer
 * state. The state subject replays only the most recent value on the default scheduler, and it
 * starts as waiting with the manually-paused reason.
 */
using System.Reactive.Subjects;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Services.BackgroundTransfer.Simple
{
    internal class ActiveTransferItem
    {
        public TransferItem TransferItem { get; private set; }
        public IBackgroundTransferItem ExternalItem { get; private set; }
        public ReplaySubject<BackgroundTransferState> State { get; private set; }

        public ActiveTransferItem(TransferItem item, IBackgroundTransferItem externalItem)
        {
            TransferItem = item;
            ExternalItem = externalItem;
            State = new ReplaySubject<BackgroundTransferState>(1, Schedulers.Default);
            State.OnNext(BackgroundTransferState.CreateWaiting(WaitingReason.ManuallyPaused));
        }
    }
}
