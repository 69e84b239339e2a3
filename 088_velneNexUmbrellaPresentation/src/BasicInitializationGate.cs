/*
 * Holds a status that callers set directly: Open and Close switch between opened and closed until
 * Destroy, after which both throw. Every assignment, even a repeated one, goes through
 * GateStatusChanged.Raise, and disposing the gate destroys it.
 */
using System;

using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation
{
	public class BasicInitializationGate : IInitializationGate, IDisposable
	{
		public GateStatus Status
		{
			get { return _status; }
			private set
			{
				_status = value;
				GateStatusChanged.Raise(this);
			}
		}

		public void Open()
		{
			if (Status == GateStatus.Destroyed) throw new InvalidOperationException("Gate destroyed.");
			Status = GateStatus.Opened;
		}

		public void Close()
		{
			if (Status == GateStatus.Destroyed) throw new InvalidOperationException("Gate destroyed.");
			Status = GateStatus.Closed;
		}

		public void Destroy()
		{
			Status = GateStatus.Destroyed;
		}

		void IDisposable.Dispose()
		{
			Destroy();
		}

		public event EventHandler GateStatusChanged;

		private GateStatus _status;
	}
}
