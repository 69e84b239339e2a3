namespace velneNex.Umbrella.Presentation.Light
{
	internal interface _IDynamicProperty
	{
		object GetLastValue();
	}
}
