/*
 * A gate that reopens itself after a delay on the given scheduler. If autoOpen is set and the
 * start status is closed, the constructor schedules an Open. Each Close schedules another Open
 * when IsAutoReopenEnabled is set. A scheduled open is skipped if the gate was destroyed in the
 * meantime.
 */
using System;

using velneNex.Umbrella.Extensions;
using System.Reactive.Concurrency;
using System.Windows;

namespace velneNex.Umbrella.Presentation
{
	public class DelayInitializationGate : IInitializationGate
	{
		public DelayInitializationGate(IScheduler scheduler, TimeSpan delay, GateStatus startStatus, bool autoOpen = true)
		{
			this.scheduler = scheduler;
			this.delay = delay;

			this.Status = startStatus;

			// IsOpened is also true for Destroyed, so only a Closed start status schedules an
			// open.
			if (autoOpen && !this.IsOpened())
				scheduler.Schedule(delay, () => { if (Status != GateStatus.Destroyed) Open(); });
		}

		/// <summary>
		/// Open throws once the gate is destroyed; a scheduled Open is then skipped.
		/// </summary>
		public void Open()
		{
			if (Status == GateStatus.Destroyed) throw new InvalidOperationException("Gate destroyed.");
			Status = GateStatus.Opened;
		}

		public void Close()
		{
			if (Status == GateStatus.Destroyed) throw new InvalidOperationException("Gate destroyed.");
			Status = GateStatus.Closed;

			// The flag is read at each Close, so changing it affects only later closes.
			if (IsAutoReopenEnabled)
				scheduler.Schedule(delay, () => { if (Status != GateStatus.Destroyed) Open(); });
		}

		public void Destroy()
		{
			Status = GateStatus.Destroyed;
		}

		public bool IsAutoReopenEnabled { get; set; }

		public event EventHandler GateStatusChanged;

		public GateStatus Status
		{
			get { return _status; }
			private set
			{
				_status = value;
				GateStatusChanged.Raise(this);
			}
		}

		private readonly IScheduler scheduler;
		private readonly TimeSpan delay;

		private GateStatus _status;
	}
}
