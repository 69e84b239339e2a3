namespace Nokia.CreativeStudio.FiltersPipeline
{
	/// <summary>
	/// AspectRatioCustom marks a ratio outside the four fixed ones.
	/// </summary>
	public enum AspectRatio
	{
		AspectRatio16x9, AspectRatio3x2, AspectRatio4x3, AspectRatio1x1, AspectRatioCustom
	}

	public enum ImageOrientation
	{
		Landscape, Portrait
	}

	public enum BlurEffectType
	{
		NoBlur, Circular, TiltShift
	}

	/// <summary>
	/// The shape of the sharp area that a blur leaves: a circle (ellipse) or a band.
	/// </summary>
	public enum BlurRegionShape
	{
		Circular, Linear
	}

	public enum DofBlurMode
	{
		Off, Default, Manual
	}


	public enum ColorPopEffectMode
	{
		ColorPop, DominantColor, Flooding, NoColorPop
	}

	/// <summary>
	/// NewOrExistingInstance allows reuse of an instance; NewInstance always asks for a fresh one.
	/// </summary>
	public enum CreationPolicy
	{
		NewOrExistingInstance, NewInstance
	}

	public enum EffectType
	{
		NoEffect, RetrotoneEffect, BlackAndWhiteEffect, IndoorEffect, VividEffect, SunsetEffect, WarmCaressEffect, RetroCoolEffect,
		BlackWhiteStrongEffect, BlackWhiteAntiqueEffect, NightlifeEffect
	}


}
