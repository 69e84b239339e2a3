using System;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Presentation.Localization;
using velneNex.Umbrella.Presentation.Light.Resources;

namespace velneNex.Umbrella.Presentation.Light
{
    /// <summary>
    /// Provides extension methods on view models.
    /// </summary>
    public static class ViewModelBaseExtensions
    {
        /// <summary>
        /// Provides localization extension methods.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>The extension point.</returns>
        public static ResourcesExtensionPoint Resources(this ViewModelBase viewModel)
        {
            return new ResourcesExtensionPoint(viewModel);
        }
        
        /// <summary>
        /// Provides localization extension methods.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>The extension point.</returns>
        [Obsolete("Use .Resources() instead")]
        public static LocalizationExtensionPoint Localization(this ViewModelBase viewModel)
        {
            return new LocalizationExtensionPoint(viewModel);
        }
    }

    /// <summary>
    /// Provides localization extension methods applicable to view models.
    /// </summary>
    public sealed class ResourcesExtensionPoint : IExtensionPoint<ViewModelBase>
    {
        /// <summary>
        /// Resolved once at construction, so later changes to the service locator's registration
        /// are not seen by this instance.
        /// </summary>
        private IResourcesService _resourcesService;
        /// <summary>
        /// Initializes a new <see cref="ResourcesExtensionPoint"/> instance.
        /// </summary>
        /// <param name="source">The view model.</param>
        public ResourcesExtensionPoint(ViewModelBase source)
        {
            // Checked before ServiceLocator is read, so a null view model fails on validation
            // instead of on the dereference.
            source.Validation().NotNull("source");
            ExtendedValue = source;
            _resourcesService = source.ServiceLocator.GetInstance<IResourcesService>();
        }

        /// <summary>
        /// Gets a resource in the view model's view scope, searching as needed in the global scope.
        /// </summary>
        /// <param name="id">The resource name.</param>
        /// <returns>The resource value, or null if not found.</returns>
        public string GetString(string id)
        {
            // The view model's View serves as the lookup scope; per the documented contract the
            // service falls back to the global scope when the key is absent.
            return _resourcesService.Get(id, ExtendedValue.View);
        }

        /// <summary>
        /// Gets a resource in a specific scope.
        /// </summary>
        /// <param name="scope">The scope which contains the resource.</param>
        /// <param name="id">The resource name.</param>
        /// <returns>The resource value, or null if not found.</returns>
        public string GetString(string scope, string id)
        {
            // Named argument selects the scope overload, bypassing the view model's own view
            // scope.
            return _resourcesService.Get(id, scope: scope);
        }

        /// <see cref="IExtensionPoint{TExtended}.ExtendedValue"/>
        public ViewModelBase ExtendedValue { get; private set; }

        /// <summary>
        /// Explicit implementations let non-generic IExtensionPoint callers read the type and value
        /// without the generic interface.
        /// </summary>
        Type IExtensionPoint.ExtendedType { get { return typeof(ViewModelBase); } }

        object IExtensionPoint.ExtendedValue { get { return ExtendedValue; } }
    }

    /// <summary>
    /// Provides localization extension methods applicable to view models.
    /// </summary>
    [Obsolete("Replaced by ResourcesExtensionPoint")]
    public sealed class LocalizationExtensionPoint : IExtensionPoint<ViewModelBase>
    {
        private readonly ILocalizationResourceRegistry _resourceRegistry;

        /// <summary>
        /// Initializes a new <see cref="LocalizationExtensionPoint"/> instance.
        /// </summary>
        /// <param name="source">The view model.</param>
        public LocalizationExtensionPoint(ViewModelBase source)
        {
            source.Validation().NotNull("source");
            ExtendedValue = source;
            // Looked up once per instance; each call to Localization() creates a new point and
            // repeats the lookup.
            _resourceRegistry = source.ServiceLocator.GetInstance<ILocalizationResourceRegistry>();
        }

        /// <summary>
        /// Gets a resource in a specific scope.
        /// </summary>
        /// <param name="scope">The scope which contains the resource.</param>
        /// <param name="resourceName">The resource name.</param>
        /// <returns>The resource value, or null if not found.</returns>
        public string GetString(string scope, string resourceName)
        {
            return _resourceRegistry.GetString(scope, resourceName);
        }

        /// <see cref="IExtensionPoint.ExtendedValue"/>
        public ViewModelBase ExtendedValue { get; private set; }

        Type IExtensionPoint.ExtendedType { get { return typeof(ViewModelBase); } }

        object IExtensionPoint.ExtendedValue { get { return ExtendedValue; } }
    }
}
