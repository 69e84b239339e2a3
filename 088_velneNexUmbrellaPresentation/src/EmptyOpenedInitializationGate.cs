/*
 * Status is fixed at Opened, and nothing here raises GateStatusChanged.
 */
using System;

namespace velneNex.Umbrella.Presentation
{
	public class EmptyOpenedInitializationGate : IInitializationGate
	{
		public GateStatus Status
		{
			get { return GateStatus.Opened; }
		}

		public event EventHandler GateStatusChanged = delegate { };
	}
}
