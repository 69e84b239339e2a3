/*
 * Gives each view model owner one shared dynamic-properties builder. It is kept in the owner's
 * VolatileStore under a fixed key, so repeated Properties calls reach the same instance. When the
 * factory creates it, the factory also registers the builder's Build as a build dependency of the
 * parent builder. Callers queue property definitions through AddProperty. Build later runs each
 * queued action against its own DynamicPropertyBuilder and builds that property.
 */
using System;
using System.Collections.Generic;
using velneNex.Umbrella.Presentation.Light.Extensions.DynamicProperties;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light
{
   public static class DynamicPropertiesViewModelBuilderExtensions
   {
      /// <summary>
      /// Store key for the shared builder; everything stored under it is cast back to the private
      /// builder type.
      /// </summary>
      private const string TombstoneBuilder = "ViewModel.DynamicProperties.Builder";

      /// <summary>
      /// The selector's return value is ignored and the parent builder is returned for chaining; a
      /// null selector still looks up or creates the shared builder.
      /// </summary>
      public static IViewModelBuilder Properties(this IViewModelBuilder builder, Func<IDynamicPropertiesViewModelBuilder, IDynamicPropertiesViewModelBuilder> selector = null)
      {
         var propertiesBuilder = GetBuilder(builder);

         if (selector != null)
         {
            selector(propertiesBuilder);
         }

         return builder;
      }

      private static DynamicPropertiesViewModelBuilder GetBuilder(IViewModelBuilder parentBuilder)
      {
         var owner = parentBuilder.Owner;

         // The factory both creates the builder and hooks its Build into the parent's build, so
         // Build only runs through that dependency.
         return (DynamicPropertiesViewModelBuilder) owner.VolatileStore.FindOrCreate(TombstoneBuilder, () =>
         {
            var newBuilder = new DynamicPropertiesViewModelBuilder(parentBuilder);
            parentBuilder.RegisterBuildDependency(() => newBuilder.Build());
            return newBuilder;
         });
      }

      private class DynamicPropertiesViewModelBuilder : IDynamicPropertiesViewModelBuilder
      {
         public DynamicPropertiesViewModelBuilder(IViewModelBuilder parentBuilder)
         {
            _parentBuilder = parentBuilder;
         }

         private readonly IViewModelBuilder _parentBuilder;
         private List<Action<IDynamicPropertyBuilder>> _propertyBuilders = new List<Action<IDynamicPropertyBuilder>>();

         /// <summary>
         /// Each queued action gets a fresh DynamicPropertyBuilder, so one action configures one
         /// property; actions run in the order AddProperty received them.
         /// </summary>
         internal void Build()
         {
            foreach (var builder in _propertyBuilders)
            {
               var propertyBuilder = new DynamicPropertyBuilder(this);
               builder(propertyBuilder);
               propertyBuilder.Build();
            }
         }

        public IViewModelBuilder ParentBuilder { get { return _parentBuilder; } }

         public void AddProperty(Action<IDynamicPropertyBuilder> propertyBuilder)
         {
            _propertyBuilders.Add(propertyBuilder);
         }

         /// <summary>
         /// When null, property builders fall back to the owner's ThreadPoolScheduler.
         /// </summary>
         public System.Reactive.Concurrency.IScheduler PropertyBuilderScheduler { get; set; }

         /// <summary>
         /// When set, it replaces the view's own loaded events and receives the owner's Name.
         /// </summary>
         public Func<string, IObservable<System.Reactive.Unit>> ViewLoadedProvider { get; set; }
      }
   }
}
