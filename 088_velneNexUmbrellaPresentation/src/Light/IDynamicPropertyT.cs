using System.Reactive.Subjects;

namespace velneNex.Umbrella.Presentation.Light
{
	public interface IDynamicProperty<T> : IDynamicProperty
	{
		new ISubject<T, T> Value { get; }
	}
}
