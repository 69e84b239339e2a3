/*
 * Makes a view model survive tombstoning. TombstoneAware caches one builder per view model, and
 * that builder collects ignored property names, dynamic property names and two callbacks. At build
 * time it registers a persistor with the IPersistentStoreProvider taken from the service locator,
 * and that registration is disposed with the view model's subscriptions. SaveState writes the
 * property store, minus ignored keys, and the last values of the included dynamic properties into
 * a two-element array. LoadState reads that array back: it replaces the property store and
 * re-registers the dynamic properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns;
using velneNex.Umbrella.Services.Contract.Persistence;

namespace velneNex.Umbrella.Presentation.Light
{
    /// <exclude/>
    public static class TombstoneAwareViewModelBuilderExtensions
    {
        public static ITombstoneAwareViewModelBuilder IgnoreProperty(
            this ITombstoneAwareViewModelBuilder builder, string name)
        {
            // The names go into a list, so duplicates are kept, and matching at save time is by
            // exact key.
            builder.AddIgnoredProperties(name);
            return builder;
        }

        public static ITombstoneAwareViewModelBuilder IncludeDynamicProperty(
            this ITombstoneAwareViewModelBuilder builder, string name)
        {
            builder.AddDynamicProperty(name);
            return builder;
        }

        public static ITombstoneAwareViewModelBuilder IncludeDynamicProperty(
            this ITombstoneAwareViewModelBuilder builder, IDynamicProperty property)
        {
            // Only the name is kept, and the property is looked up by name when state is saved.
            builder.AddDynamicProperty(property.Name);
            return builder;
        }

        public static ITombstoneAwareViewModelBuilder PersitingCallback(
            this ITombstoneAwareViewModelBuilder builder, Action action)
        {
            builder.PersistingAction = action;
            return builder;
        }

        public static ITombstoneAwareViewModelBuilder RestoredCallback(
            this ITombstoneAwareViewModelBuilder builder, Action action)
        {
            builder.RestoredAction = action;
            return builder;
        }
    }

    public static class TombstoningViewModelBuilderExtensions
    {
        private const string TombstoneBuilder = "ViewModel.Tombstone.Builder";

        public static IViewModelBuilder TombstoneAware(this IViewModelBuilder builder,
            Func<ITombstoneAwareViewModelBuilder, ITombstoneAwareViewModelBuilder> selector = null)
        {
            var childrenBuilder = GetChildrenBuilder(builder);

            if (selector != null)
            {
                selector(childrenBuilder);
            }

            return builder;
        }

        private static TombstoneAwareViewModelBuilder GetChildrenBuilder(IViewModelBuilder parentBuilder)
        {
            IViewModelExtensionSource viewModel = parentBuilder.Owner;

            // FindOrCreate keeps this to one builder, and one Build registration, per view model.
            return
                (TombstoneAwareViewModelBuilder)viewModel.VolatileStore.FindOrCreate(TombstoneBuilder, () =>
                {
                    var newBuilder = new TombstoneAwareViewModelBuilder(parentBuilder);
                    parentBuilder.RegisterBuildDependency(() => newBuilder.Build());
                    return newBuilder;
                });
        }

        private class TombstoneAwareViewModelBuilder : ITombstoneAwareViewModelBuilder
        {
            private readonly IViewModelBuilder _parentBuilder;
            private readonly IDictionary<string, object> _store = new SynchronizedDictionary<string, object>();
            private readonly List<string> _ignoredProperties = new List<string>();
            private readonly List<string> _includedDynamicProperties = new List<string>();

            public TombstoneAwareViewModelBuilder(IViewModelBuilder parentBuilder)
            {
                _parentBuilder = parentBuilder;
                // Creating the builder gives the parent builder a fresh synchronized property
                // store.
                _parentBuilder.PropertyStore = new SynchronizedDictionary<string, object>();
            }

            public IEnumerable<string> IgnoredProperties
            {
                get { return _ignoredProperties; }
            }

            public IEnumerable<string> IncludedDynamicProperties
            {
                get { return _includedDynamicProperties; }
            }

            public void AddIgnoredProperties(string name)
            {
                _ignoredProperties.Add(name);
            }

            internal void Build()
            {
                var provider = _parentBuilder.Owner.ServiceLocator.GetInstance<IPersistentStoreProvider>();

                // The ignored names are copied into an array here, so IgnoreProperty calls made
                // after Build are not seen. Included dynamic property names are read from the
                // builder at every save.
                provider.Register(new ViewModelPersistor(this, _ignoredProperties.ToArray()))
                    .DisposeWith(_parentBuilder.Owner.Subscriptions);
            }

            public IViewModelBuilder ParentBuilder
            {
                get { return _parentBuilder; }
            }

            public Action RestoredAction { get; set; }

            public Action PersistingAction { get; set; }

            public void AddDynamicProperty(string property)
            {
                _includedDynamicProperties.Add(property);
            }
        }

        private class ViewModelPersistor : IPersistableState
        {
            private readonly ViewModelBase _viewModelBase;
            private readonly IViewModelExtensionSource _extensionSource;
            private readonly string[] _ignoredFields;
            private readonly ITombstoneAwareViewModelBuilder _builder;

            public ViewModelPersistor(ITombstoneAwareViewModelBuilder builder, string[] ignoredFields)
            {
                _builder = builder;
                _viewModelBase = builder.ParentBuilder.Owner;
                _extensionSource = _viewModelBase;
                _ignoredFields = ignoredFields;
            }

            public string Id
            {
                // The view model's full runtime type name is used as the persistence key.
                get { return _viewModelBase.GetType().FullName; }
            }

            public object SaveState()
            {
                // The callback runs before the snapshot, so any store changes it makes are saved.
                if (_builder.PersistingAction != null)
                {
                    _builder.PersistingAction();
                }

                // Entries are copied under the read lock. For example, a store of {A:1, B:2} with
                // B ignored saves {A:1}.
                var state = _extensionSource.PropertyStore.Lock.Read(s => s
                    .Where(item => !_ignoredFields.Contains(item.Key))
                    .ToDictionary(kpv => kpv.Key, kpv => kpv.Value));

                // Only registered dynamic properties whose names were included are saved, each
                // holding its last value.
                var props = _extensionSource.DynamicProperties.Properties
                    .Where(p => _builder.IncludedDynamicProperties.Contains(p.Name))
                    .ToDictionary(p => p.Name, p => ((_IDynamicProperty)p).GetLastValue());

                // Index 0 holds the property store and index 1 the dynamic values, and LoadState
                // depends on this order.
                return new object[] { state, props };
            }

            public void LoadState(object state)
            {
                // With null state nothing is restored and RestoredAction is not called.
                if (state == null)
                {
                    return;
                }

                var arrayState = (object[])state;

                var ps = (IDictionary<string, object>)arrayState[0];
                var prop = (IDictionary<string, object>)arrayState[1];

                if (ps != null)
                {
                    // The saved dictionary is copied into a new synchronized store that replaces
                    // the current one.
                    _extensionSource.PropertyStore = new SynchronizedDictionary<string, object>(ps);
                }

                if (prop != null)
                {
                    foreach (var p in prop)
                    {
                        // The property is registered by name. When its value stream first emits,
                        // Take(1) pushes the saved value once as a PropertyChangedMessage, and
                        // that subscription is disposed with the view model.
                        var newProp = _extensionSource.DynamicProperties.Register(p.Key);
                        newProp.Value.Take(1).Subscribe(_ => newProp.Value.OnNext(new PropertyChangedMessage(this, p.Value))).DisposeWith(_viewModelBase.Subscriptions);
                    }
                }

                // The callback runs only after both the store and the dynamic properties have been
                // restored.
                if (_builder.RestoredAction != null)
                {
                    _builder.RestoredAction();
                }
            }
        }
    }
}
