/*
 * A gate driven by a boolean stream. It starts at the given status, each true opens it, each false
 * closes it, and an error or completion destroys it. Disposing unsubscribes and destroys it. Every
 * assignment goes through GateStatusChanged.Raise, repeats included.
 */
using System;

using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation
{
	public class ObservableInitializationGate : IInitializationGate, IDisposable
	{
		private IDisposable subscription;

		public ObservableInitializationGate(GateStatus initialState, IObservable<bool> source)
		{
			Status = initialState;

			subscription =
				source
				.Subscribe(
					value => Status = value ? GateStatus.Opened : GateStatus.Closed,
					err => Status = GateStatus.Destroyed,
					() => Status = GateStatus.Destroyed);
		}

		public GateStatus Status
		{
			get { return _status; }
			private set
			{
				_status = value;
				GateStatusChanged.Raise(this);
			}
		}

		void IDisposable.Dispose()
		{
			subscription.Maybe(d => d.Dispose());
			subscription = null;
			Status = GateStatus.Destroyed;
		}

		public event EventHandler GateStatusChanged;

		private GateStatus _status;
	}
}
