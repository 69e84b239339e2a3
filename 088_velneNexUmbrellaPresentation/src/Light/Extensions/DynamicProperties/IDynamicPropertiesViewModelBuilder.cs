/*
 * Builder surface for dynamic view-model properties: it links back to ParentBuilder and carries a
 * scheduler, a way to add per-property configuration callbacks, and a provider from a name to a
 * Unit stream.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties
{
    using System;
    using System.ComponentModel;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using velneNex.Umbrella.Services.Contract;

    public interface IDynamicPropertiesViewModelBuilder
    {
        IViewModelBuilder ParentBuilder { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        IScheduler PropertyBuilderScheduler { get; set; }

        /// <summary>
        /// Takes a callback that fills in an IDynamicPropertyBuilder rather than a finished
        /// property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void AddProperty(Action<IDynamicPropertyBuilder> builder);

        [EditorBrowsable(EditorBrowsableState.Never)]
        Func<string, IObservable<Unit>> ViewLoadedProvider { get; set; }
    }
}
