/*
 * Merges several gates into one status: closed while any gate is closed, destroyed once every gate
 * is destroyed, opened otherwise. The constructor subscribes to each gate's status stream and
 * recomputes on every value and on completion, while Dispose releases those subscriptions.
 */
using System;
using System.Linq;

using velneNex.Umbrella.Extensions;
using System.Windows;
using System.Reactive.Disposables;

namespace velneNex.Umbrella.Presentation
{
	public class CompositeInitializationGate : IInitializationGate, IDisposable
	{
		private CompositeInitializationGate(IInitializationGate[] gates)
		{
			this._gates = gates;
			_gates.ForEach(g =>
				g.ToObservable()
					.Subscribe(_ => this.Refresh(), () => this.Refresh())
					.DisposeWith(_subscriptions));
			Refresh();
		}

		public static IInitializationGate Build(params IInitializationGate[] gates)
		{
			var selectedGates = gates.Trim().ToArray();

			if (selectedGates.Length == 0) return new EmptyOpenedInitializationGate();
			// A single remaining gate is returned as it is, without a composite around it.
			if (selectedGates.Length == 1) return selectedGates[0];

			return new CompositeInitializationGate(selectedGates);
		}

		private void Refresh()
		{
			int destroyedCount = 0;
			foreach (var gate in _gates)
			{
				if (gate.IsClosed())
				{
					Status = GateStatus.Closed;

					return;
				}

				if (gate.IsDestroyed())
					destroyedCount++;
			}

			// With three gates, two destroyed and one opened, the count is 2, not 3, so the result
			// is Opened.
			Status = (destroyedCount == _gates.Length ? GateStatus.Destroyed : GateStatus.Opened);
		}

		public GateStatus Status
		{
			get { return _status; }
			private set
			{
				// Equal values raise nothing, so Refresh can run on every input change without
				// duplicate events.
				if (value == _status) return;

				_status = value;
				GateStatusChanged.Raise(this);
			}
		}

		public event EventHandler GateStatusChanged = delegate { };

		public void Dispose()
		{
			_subscriptions.Dispose();
		}

		private readonly IInitializationGate[] _gates;
		private GateStatus _status;
		private readonly CompositeDisposable _subscriptions = new CompositeDisposable();
	}
}
