/*
 * A fake ad provider that cycles through four canned ads: text, image, web and error-typed. Each
 * GetAd call returns the next ad. After the last one, the following call rewinds and fails
 * instead, so the calls go ad, ad, ad, ad, error, then start again.
 */
namespace velneNex.Umbrella.Utilities.Ads.Providers
{
    using velneNex.Umbrella.Utilities.Core.Ads;
    using velneNex.Umbrella.Utilities.Core.Ads.Entity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    public class DummyProvider : IAdsProvider
    {
        private readonly AdDefinition[] _source = new[]
        {
            new AdDefinition
            {
                ClickUrl = "http://www.velnenex.com",
                Type = AdType.Literal,
                LiteralContent = "a simple text ad",
            },
            new AdDefinition
            {
                ClickUrl = "http://www.velnenex.com",
                Type = AdType.Image,
                LiteralContent = "ImageLiteralContent",
                Image = new AdImage
                {
                    AlternateText = "ImageAlternateContent",
                    Uri = "http://www.velnenex.com/wp-content/themes/velnenex/images/logo.png",
                },
            },
            new AdDefinition
            {
                ClickUrl = "http://www.velnenex.com",
                Type = AdType.Web,
                Content = "<a href=\"http://www.google.com\">Web ads with a link to google</a>",
            },
            new AdDefinition
            {
                Type = AdType.Error,
            },
        };

        /// <summary>
        /// This enumerator is shared across calls, and its position is the provider's only state.
        /// </summary>
        private readonly IEnumerator<AdDefinition> _enumerator;

        public DummyProvider()
        {
            _enumerator = _source.AsEnumerable().GetEnumerator();
        }

        public IAsyncValue<AdDefinition> GetAd()
        {
            if(_enumerator.MoveNext())
            {
                return AsyncValue.Return(_enumerator.Current);
            }
            // For example, the fifth call finds MoveNext false, rewinds here and returns the
            // error. The sixth call then returns the text ad again.
            _enumerator.Reset();

            return Observable
                .Throw<AdDefinition>(new Exception("Simple exception from dummy ads provider"))
                .AsAsyncValue();
        }
    }
}
