using System.Reactive;

namespace velneNex.Umbrella
{
	public static class ReactiveX
	{
		public static Unit Unit()
		{
			return System.Reactive.Unit.Default;
		}
	}
}
