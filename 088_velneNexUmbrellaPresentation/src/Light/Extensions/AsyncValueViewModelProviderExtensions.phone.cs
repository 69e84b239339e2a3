/*
 * Stores a builder function as the provider's DefaultBuilder, replacing any earlier one, and
 * returns the provider for chaining.
 */
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Web.Query.Cache;
using System;
using System.Reactive;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light.Extensions
{
    public static class AsyncValueViewModelProviderExtensions
    {
        public static AsyncValueViewModelProvider Build(this AsyncValueViewModelProvider provider, Func<IAsyncValueViewModelBuilder, IAsyncValueViewModelBuilder> builder)
        {
            provider.DefaultBuilder = builder;
            return provider;
        }
    }
}
