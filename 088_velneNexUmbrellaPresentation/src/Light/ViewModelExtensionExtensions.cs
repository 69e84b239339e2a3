namespace velneNex.Umbrella.Presentation.Light
{
	public static class ViewModelExtensionExtensions
	{
		public static ViewModelExtensionPoint Ext(this IViewModelExtension extension)
		{
			return new ViewModelExtensionPoint((ViewModelBase)extension);
		}
	}
}
