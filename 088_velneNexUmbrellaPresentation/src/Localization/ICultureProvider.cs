/*
 * Holds a settable current culture and streams CultureInfoDecorator values.
 */
namespace velneNex.Umbrella.Presentation.Localization
{
    using System;

    public interface ICultureProvider
    {
        CultureInfoDecorator Current { get; set; }

        IObservable<CultureInfoDecorator> CultureInfos { get; }
    }
}
