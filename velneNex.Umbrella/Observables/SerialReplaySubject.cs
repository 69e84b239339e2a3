using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;

namespace velneNex.Umbrella.Observables
{
	/// <summary>
	/// A subject that replays its latest value to new subscribers, delivered on the scheduler;
	/// values pushed from several threads are taken one at a time.
	/// </summary>
	public class SerialReplaySubject<T> : ISubject<T>, IDisposable
	{
		private readonly ReplaySubject<T> _subject;
		private readonly Subject<T> _previousValues = new Subject<T>();
		private bool _hasValue;
		private T _value;

		public SerialReplaySubject(IScheduler scheduler)
		{
			_subject = new ReplaySubject<T>(1, scheduler);
		}

		public void OnNext(T value)
		{
			lock (_subject)
			{
				var previous = _value;
				var hadValue = _hasValue;
				_value = value;
				_hasValue = true;
				_subject.OnNext(value);
				if (hadValue)
				{
					_previousValues.OnNext(previous);
				}
			}
		}

		public void OnError(Exception error)
		{
			lock (_subject)
			{
				_subject.OnError(error);
			}
		}

		public void OnCompleted()
		{
			lock (_subject)
			{
				_subject.OnCompleted();
			}
		}

		/// <summary>
		/// Each value once a newer one has replaced it.
		/// </summary>
		public IObservable<T> PreviousValues
		{
			get { return _previousValues; }
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return _subject.Subscribe(observer);
		}

		public void Dispose()
		{
			_subject.Dispose();
			_previousValues.Dispose();
		}
	}
}
