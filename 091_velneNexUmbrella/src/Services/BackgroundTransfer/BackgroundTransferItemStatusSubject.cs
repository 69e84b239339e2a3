using System;
using System.Reactive.Subjects;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
	/// <summary>
	/// The state feed of one queued item, fed by the transfer service; a late subscriber first gets
	/// the latest state.
	/// </summary>
	public class BackgroundTransferItemStatusSubject : IBackgroundTransferItemStatusObservable, IObserver<BackgroundTransferState>
	{
		private readonly ReplaySubject<BackgroundTransferState> _subject = new ReplaySubject<BackgroundTransferState>(1);

		public BackgroundTransferItemStatusSubject(IBackgroundTransferItem item)
		{
			Item = item;
		}

		public IBackgroundTransferItem Item { get; private set; }

		public IDisposable Subscribe(IObserver<BackgroundTransferState> observer)
		{
			return _subject.Subscribe(observer);
		}

		public void OnNext(BackgroundTransferState value)
		{
			_subject.OnNext(value);
		}

		public void OnError(Exception error)
		{
			_subject.OnError(error);
		}

		public void OnCompleted()
		{
			_subject.OnCompleted();
		}
	}
}
