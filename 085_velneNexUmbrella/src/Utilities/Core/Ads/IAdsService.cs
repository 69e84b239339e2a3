/*
 * Declares a service that exposes ad definitions as an observable stream.
 */
using System;
using velneNex.Umbrella.Utilities.Core.Ads.Entity;

namespace velneNex.Umbrella.Utilities.Core.Ads
{
	public interface IAdsService
	{
		IObservable<AdDefinition> GetAds();
	}
}
