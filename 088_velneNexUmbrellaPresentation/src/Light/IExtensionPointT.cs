namespace velneNex.Umbrella.Presentation.Light
{
	public interface IExtensionPoint<TExtended> : IExtensionPoint
	{
		new TExtended ExtendedValue { get; }
	}
}
