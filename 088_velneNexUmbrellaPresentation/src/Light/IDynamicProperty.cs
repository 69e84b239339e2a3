using System;
using System.Reactive.Subjects;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// A named property of a view model whose values flow through a subject.
	/// </summary>
	public interface IDynamicProperty : IDisposable
	{
		string Name { get; }
		ISubject<PropertyChangedMessage> Value { get; }
	}
}
