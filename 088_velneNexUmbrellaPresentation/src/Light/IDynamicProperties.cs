using System;
using System.Collections.Generic;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// The dynamic properties of a view model, by name.
	/// </summary>
	public interface IDynamicProperties : IDisposable
	{
		IDynamicProperty Register(string name);
		IEnumerable<IDynamicProperty> Properties { get; }
		object this[string name] { get; set; }
		IObservable<string> PropertyChanged { get; }
	}
}
