/*
 * A stream of transfer state updates paired with the item it describes.
 */
using System;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
	public interface IBackgroundTransferItemStatusObservable : IObservable<BackgroundTransferState>
    {
        IBackgroundTransferItem Item { get; }
    }
}
