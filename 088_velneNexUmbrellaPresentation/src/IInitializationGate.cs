using System;

namespace velneNex.Umbrella.Presentation
{
	/// <summary>
	/// Holds work back until it opens; GateStatusChanged is raised on each status change.
	/// </summary>
	public interface IInitializationGate
	{
		GateStatus Status { get; }
		event EventHandler GateStatusChanged;
	}
}
