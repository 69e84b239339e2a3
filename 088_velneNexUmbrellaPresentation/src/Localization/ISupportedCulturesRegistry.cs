/*
 * Enumerable set of supported cultures plus a fallback culture; Register and RegisterFallback add
 * entries, and IsSupported tests one culture.
 */
namespace velneNex.Umbrella.Presentation.Localization
{
    using System.Collections.Generic;

    public interface ISupportedCulturesRegistry : IEnumerable<CultureInfoDecorator>
    {
        CultureInfoDecorator Fallback { get; }

        void Register(CultureInfoDecorator cultureInfo);

        void RegisterFallback(CultureInfoDecorator cultureInfo);

        bool IsSupported(CultureInfoDecorator cultureInfo);
    }
}
